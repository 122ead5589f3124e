/*
 * Maps program levels to ascending integer values, with two names sharing int.MaxValue at the top.
 */
namespace garvaBexServer
{
    public enum eProgramLevel
    {
        NKR = 0,

        EnterpriseTrial = 10,
        EnterpriseLite = 50,
        EnterpriseBasic = 250,
        EnterpriseAdvanced = 2000,
        EnterpriseUnlimited = int.MaxValue, //(2147483647)
        /// <summary>
        /// Equal to EnterpriseUnlimited, so comparisons cannot tell them apart and ToString may
        /// return either name.
        /// </summary>
        Unlimited = int.MaxValue, //(2147483647)
    }
}

/*
 * Defines program levels with values rising from 0 up to EnterpriseUnlimited, which uses
 * int.MaxValue.
 */
namespace pribeDor{
public enum eProgramLevel {
			 

			NKR = 0,
			 
			 

			 

			EnterpriseTrial = 10,
			 
			 

			 

			EnterpriseLite = 50,
			 
			 

			 

			EnterpriseBasic = 250,
			 
			 

			 

			EnterpriseAdvanced = 2000,
			 
			 

			 

			EnterpriseUnlimited = 2147483647,
			 
			 

			 
	}
}

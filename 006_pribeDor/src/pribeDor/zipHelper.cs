namespace pribeDor
{
    class zipHelper
    {
    }
}

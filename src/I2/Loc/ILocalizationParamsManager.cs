/*
 * Returns a value for a named parameter through GetParameterValue.
 */
namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }
}

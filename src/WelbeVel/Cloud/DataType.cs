namespace WelbeVel.Cloud
{
    /// <summary>
    /// Contains all the different datatypes used by the platform cloud
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// ByteArray is zero, the default of an unset DataType field.
        /// </summary>
        ByteArray,
        Object,
        Float,
        Int,
        String,
        Boolean,
    }

}

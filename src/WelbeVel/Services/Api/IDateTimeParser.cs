using System;

namespace WelbeVel.Services.Api
{
    /// <summary>
    /// Returns a DateTime value, so it cannot return null for input it cannot parse.
    /// </summary>
    public interface IDateTimeParser
    {
        // Parses a DateTime from the resource.
        DateTime ParseDate ( string resource );
    }
}

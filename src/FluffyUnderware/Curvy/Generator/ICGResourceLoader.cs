using UnityEngine;


namespace FluffyUnderware.Curvy.Generator
{
    /// <summary>
    /// Loader/Unloader for Resource instances
    /// </summary>
    public interface ICGResourceLoader
    {
        /// <summary>
        /// Create an new instance
        /// </summary>
        /// <param name="module"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        Component Create(CGModule module, string context);
        /// <summary>
        /// Destroy or Return an instance
        /// </summary>
        /// <param name="module"></param>
        /// <param name="obj">The instance to release</param>
        /// <param name="context"></param>
        /// <param name="kill">TRUE: Destroy; FALSE: Return</param>
        void Destroy(CGModule module, Component obj, string context, bool kill);
    }
}

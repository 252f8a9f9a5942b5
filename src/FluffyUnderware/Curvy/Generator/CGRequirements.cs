using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    public interface IOnRequestProcessing
    {
        /// <summary>
        /// Because of params, callers may pass any number of requests. Passing none arrives as an
        /// empty array, not null.
        /// </summary>
        CGData[] OnSlotDataRequest(CGModuleInputSlot requestedBy, CGModuleOutputSlot requestedSlot, params CGDataRequestParameter[] requests);
    }
    /// <summary>
    /// Output will contain a valid path
    /// </summary>
    public interface IOnRequestPath : IOnRequestProcessing
    {
        float PathLength { get; }
        bool PathIsClosed { get; }
    }
    /// <summary>
    /// Input from external source (script)
    /// </summary>
	public interface IExternalInput {
        bool SupportsIPE { get;}
	}
}

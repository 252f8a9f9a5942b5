using UnityEngine;

namespace WelbeVel.IO
{
	/// <summary>
	/// IOState, None, Loading, Saving
	/// </summary>
	public enum IOState
	{
		// Not currently loading or saving.
		None,

		// Currently loading.
		Loading,

		// Currently saving.
		Saving
	}
}

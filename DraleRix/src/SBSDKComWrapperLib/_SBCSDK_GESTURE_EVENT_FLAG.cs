/*
 * Names the integer gesture-routing settings, numbered 0 through 4, that are exchanged with the
 * COM library.
 */
namespace SBSDKComWrapperLib
{
	
	
	
	/// <summary>
	///_SBCSDK_GESTURE_EVENT_FLAG
	///</summary>
	[System.Runtime.InteropServices.TypeIdentifierAttribute("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_GESTURE_EVENT_FLAG")]
	public enum _SBCSDK_GESTURE_EVENT_FLAG
	{
		
		/// <summary>
		/// Zero is what an unassigned field of this type holds.
		/// </summary>
		SBC_GEF_DEFAULT = 0,
		
		SBC_GEF_SEND_THROUGH_SDK = 1,
		
		SBC_GEF_SEND_THROUGH_OS = 2,
		
		SBC_GEF_SEND_ALL_THROUGH_SDK = 3,
		
		SBC_GEF_SEND_NONE = 4,
	}
}

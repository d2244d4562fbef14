/*
 * Names integer mouse-event settings, numbered 0 through 3, that are exchanged with the COM
 * library, so renumbering would break that match.
 */
namespace SBSDKComWrapperLib
{
	
	
	
	/// <summary>
	///_SBCSDK_MOUSE_EVENT_FLAG
	///</summary>
	[System.Runtime.InteropServices.TypeIdentifierAttribute("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG")]
	public enum _SBCSDK_MOUSE_EVENT_FLAG
	{
		
		SBCME_DEFAULT = 0,
		
		SBCME_ALWAYS = 1,
		
		SBCME_NEVER = 2,
		
		SBCME_ALWAYS_2 = 3,
	}
}

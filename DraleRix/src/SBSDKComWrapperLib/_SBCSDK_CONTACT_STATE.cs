/*
 * Names the integer contact states, numbered 0 through 4, that are exchanged with the COM library,
 * so these numbers must stay as they are.
 */
namespace SBSDKComWrapperLib
{
	
	
	
	/// <summary>
	///_SBCSDK_CONTACT_STATE
	///</summary>
	[System.Runtime.InteropServices.TypeIdentifierAttribute("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._SBCSDK_CONTACT_STATE")]
	public enum _SBCSDK_CONTACT_STATE
	{
		
		/// <summary>
		/// Zero is also the default value.
		/// </summary>
		SBCSDK_CONTACT_NONE = 0,
		
		SBCSDK_CONTACT_DOWN = 1,
		
		SBCSDK_CONTACT_MOVE = 2,
		
		SBCSDK_CONTACT_UP = 3,
		
		SBCSDK_CONTACT_HOVER = 4,
	}
}

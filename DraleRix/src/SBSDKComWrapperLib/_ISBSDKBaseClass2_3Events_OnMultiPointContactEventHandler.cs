namespace SBSDKComWrapperLib
{
	using System.Runtime.InteropServices;
	/// <summary>
	///SBSDKBaseClass2 3Event OnMultiPointContactEventHandler delegate
	///</summary>
	[TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler")]
	public delegate void _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler([In] int iCount);
}

namespace TaldaTor
{
	/// <summary>
	/// Delegate to handle events when an instance is aborted
	/// </summary>
	/// <param name="instanceID">Instance ID of the BraneTia/driver</param>
	public delegate void InstanceAbortedDelegate(long instanceID);
}

namespace ZALRERIX.Applications
{
	/// <summary>
	/// Detector averaging
	/// </summary>
	public enum MLN
	{
		/// <summary>
		/// Max and three Ln statistics levels.
		/// </summary>
		Max,
		Ln1,
		Ln2,
		Ln3
	}

	/// <summary>
	/// Detector FS
	/// </summary>
	public enum FS
	{
		Fast,
		Slow
	}

	/// <summary>
	/// On_Off
	/// </summary>
	public enum On_Off
	{
		On,
		Off
	}
}

namespace ZALRERIX.Applications
{
	/// <summary>
	/// Data collection options
	/// </summary>
	public enum Selection
	{
		/// <summary>
		/// Chooses which analysis the data collection uses.
		/// </summary>
		ThirdOctave,
		Octave,
		Fft
	}
}

namespace ZALRERIX.Applications {
	/// <summary>
	/// Scaling event handler
	/// </summary>
	public interface IScalingListener
	{
		/// <summary>
		/// Gives the new display floor (buttom) and its range, both as floats.
		/// </summary>
		void  ScalingHappened(System.Object sender, System.Single buttom, System.Single range);
	}
}

namespace Eco.Welbeto.Loggers
{
	/// <summary>
	/// Has no members beyond an empty constructor. Error reporting calls go to Eco.Welbeto.Errors
	/// instead.
	/// </summary>
	partial class Errors
	{
		public Errors()
		{
		}
	}
}

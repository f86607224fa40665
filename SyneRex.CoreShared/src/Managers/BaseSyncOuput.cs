/*
 * Message and success flag returned by sync endpoints and built locally on failure.
 */
namespace SyneRex.CoreShared.Managers
{
	public class BaseSyncOuput
	{
		public string Message { get; set; }
		public bool Success { get; set; }
	}
}

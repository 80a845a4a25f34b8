namespace Ixrera
{
	/// <summary>
	/// Closes on Back, as every DGPopup does.
	/// </summary>
	public class SupporterPanel : DGPopup {

		public SupporterPanel() : base() { }
	}
}

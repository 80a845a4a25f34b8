/// <summary>
/// Closes on Back, as every DGPopup does.
/// </summary>
public class ClearPopup : DGPopup {

	public ClearPopup() : base() { }
}

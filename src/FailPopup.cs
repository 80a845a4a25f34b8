/// <summary>
/// Closes on Back, as every DGPopup does.
/// </summary>
public class FailPopup : DGPopup {

	public FailPopup() : base() { }
}

/// <summary>
/// Closes on Back, as every DGPopup does.
/// </summary>
public class NoChestPopup : DGPopup {

	public NoChestPopup() : base() { }
}

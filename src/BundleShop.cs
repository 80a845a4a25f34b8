/// <summary>
/// Closes on Back, as every DGPopup does.
/// </summary>
public class BundleShop : DGPopup {

	public BundleShop() : base() { }
}

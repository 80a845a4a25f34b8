/// <summary>
/// Closes on Back, as every DGPopup does.
/// </summary>
public class AdsPromoPopup : DGPopup {

	public AdsPromoPopup() : base() { }
}

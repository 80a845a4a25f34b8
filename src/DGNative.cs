using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Device facts and the native review prompt.
/// </summary>
public class DGNative : DGSingleton<DGNative>
{
	public string UserLocaleCountryCode
	{
		get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
	}

	/// <summary>
	/// Major and minor version from SystemInfo.operatingSystem, so "Android OS 8.1.0 / API-27" gives
	/// "8.1", which float.Parse reads.
	/// </summary>
	public string OSVersion
	{
		get
		{
			Match match = Regex.Match(SystemInfo.operatingSystem, @"\d+(\.\d+)?");
			return match.Success ? match.Value : "0";
		}
	}

	public void ShowNativeReview()
	{
		Application.OpenURL(Define.ReviewUrl);
	}
}

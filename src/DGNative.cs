/*
 * Reaches the phone's native side: installed apps, OS version, locale country, the share sheet
 * and the store review prompt.
 */
using NativePlugins;

public class DGNative : DGSingleton<DGNative>
{
	public string OSVersion
	{
		get { return NativeDevice.OSVersion; }
	}

	public string UserLocaleCountryCode
	{
		get { return NativeDevice.CountryCode; }
	}

	public static bool IsFacebookAppInstalled()
	{
		return NativeDevice.IsAppInstalled("com.facebook.katana");
	}

	public void ShowNativeReview()
	{
		NativeDevice.RequestReview();
	}

	public void ShareTextNative(string text)
	{
		NativeDevice.ShareText(text);
	}
}

/*
 * Binds the BGM and SFX sliders to GameData's volume values, shows them as whole percentages and
 * offers mute toggles. Tapping the rookie control 30 times starts a Facebook login whose token is
 * passed to FirebaseManager.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingPopup : DGPopup
{
    public Animator anim;

    public Slider slBGM;
    public Slider slSFX;

    public Text txtBGM;
    public Text txtSFX;

    private int rookieCount = 0;

    private void Awake()
    {
        slBGM.value = DGSingleton<GameData>.Instance.BgmVolumn;
        slSFX.value = DGSingleton<GameData>.Instance.SoundFxVolumn;

        // The (int) cast truncates, so a slider value of 42.9 shows as 42%.
        txtBGM.text = string.Format("{0}%", (int)slBGM.value);
        txtSFX.text = string.Format("{0}%", (int)slSFX.value);

        // An avatar of 0 means none is stored yet. A random value from 1 to 30 is saved
        // (Random.Range's int maximum is exclusive), and later opens keep it.
        int avatar = PlayerPrefs.GetInt("avatar", 0);
        if (avatar == 0)
        {
            avatar = Random.Range(1, 31);
            PlayerPrefs.SetInt("avatar", avatar);
        }
    }

    public override void Start()
    {
        base.Start();
    }

    public void OnBgmValueChanged(float value)
    {
        txtBGM.text = string.Format("{0}%", (int)value);
        DGSingleton<GameData>.Instance.BgmVolumn = (int)value;
    }

    public void OnClickBgmMute()
    {
        // Only the slider moves here, and GameData's volume follows only through OnBgmValueChanged
        // if the slider's change event calls it. Unmuting always goes to 100, not to the earlier
        // level.
        if (slBGM.value == 0)
        {
            slBGM.value = 100;
        }
        else
        {
            slBGM.value = 0;
        }
    }

    public void OnSfxValueChanged(float value)
    {
        txtSFX.text = string.Format("{0}%", (int)value);
        DGSingleton<GameData>.Instance.SoundFxVolumn = (int)value;
    }

    public void OnClickSfxMute()
    {
        if (slSFX.value == 0)
        {
            slSFX.value = 100;
        }
        else
        {
            slSFX.value = 0;
        }
    }

    public void OnClickSupporters()
    {
        Create<Ixrera.SupporterPanel>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SUPPORTER, transform.parent);
    }

    public void OnClickRookie()
    {
        rookieCount++;

        // The login starts only on exactly the 30th tap; later taps push the count past 30 and
        // never trigger it again on this popup instance.
        if (rookieCount == 30)
        {
            List<string> perms = new List<string>() { "public_profile", "user_friends", "email" };
            FB.LogInWithReadPermissions(perms, delegate (ILoginResult result)
            {
                if (FB.IsLoggedIn)
                {
                    DGSingleton<FirebaseManager>.Instance.AuthWithFacebook(AccessToken.CurrentAccessToken.TokenString);
                }
                else
                {
                    print("Facebook login failed" + result.Error);
                    // After a failed login the SDK is logged out unless the player cancelled.
                    if (!result.Cancelled)
                    {
                        FB.LogOut();
                    }
                }
            });
        }
    }

    public override void Close()
    {
        
        base.Close();
    }

    public override void OnBackButtonPressed()
    {
        anim.Play("HEXA - Popup Close2");
    }
}

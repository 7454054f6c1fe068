/*
 * Drives one settings-screen button chosen by its Type: a sound-effect mute toggle, a music mute
 * toggle, a notification toggle, or restore purchases. The toggle handlers change SoundManager
 * layers or Settings.isGettingNotifications, then SyncButton shows the enabled or disabled icon
 * from that state. The restore button instead remembers a successful restore in PlayerPrefs and
 * stays disabled afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsButton : MonoBehaviour
{
    public enum Type
    {
        SFX,
        Music,
        Notif,
        RestorePurchases
    }

    public Type type;
    public RectTransform _enabledIcon;
    public RectTransform _disabledIcon;

    void Start()
    {
        if (type != Type.RestorePurchases)
        {
            SyncButton();
        }

        if (type == Type.RestorePurchases)
        {
            // Once a restore has succeeded, the button starts non-interactable on every later
            // launch.
            var wasRestored = PlayerPrefs.GetInt("wasRestored", 0) == 1;
            GetComponentInChildren<Button>().interactable = (wasRestored == false);

            // On success the handler stores wasRestored and calls PlayerPrefs.Save at once, so the
            // disabled state persists; a failed restore leaves the button usable.
            Unibiller.onTransactionsRestored += (restoreSuccess) =>
            {
                Debug.Log("PSDKManager : End restore Restore = " + restoreSuccess);

                if (restoreSuccess)
                {
                    PlayerPrefs.SetInt("wasRestored", 1);
                    PlayerPrefs.Save();

                    GetComponentInChildren<Button>().interactable = false;
                }
            };
        }


    }

    private void SyncButton()
    {
        var toggled = false;
        if (type == Type.SFX || type == Type.Music)
        {
            var soundLayer = (type == Type.SFX) ? SoundLayer.Main : SoundLayer.Music;
            // SFX maps to SoundLayer.Main; the icon shows enabled when the layer is not muted.
            toggled = !SoundManager.IsLayerMuted(soundLayer);
        }
        if (type == Type.Notif)
            toggled = Settings.isGettingNotifications;
        _enabledIcon.gameObject.SetActive(toggled);
        _disabledIcon.gameObject.SetActive(!toggled);
    }

    public void ToggleEffects()
    {
        if (SoundManager.IsLayerMuted(SoundLayer.Main))
        {
            SoundManager.UnMuteSoundLayer(SoundLayer.Main);
        }
        else
        {
            // Stopping before muting silences effects that are already playing, not just later
            // ones.
            SoundManager.StopSoundLayer(SoundLayer.Main);
            SoundManager.MuteSoundLayer(SoundLayer.Main);
        }
        SyncButton();
    }

    public void ToggleSound()
    {
        if (SoundManager.IsLayerMuted(SoundLayer.Music))
        {
            SoundManager.UnMuteSoundLayer(SoundLayer.Music);
            // Music is played again after unmuting, because muting stopped the layer.
            SoundManager.PlaySound(SoundEventType.Music,SoundLayer.Music,true);
        }
        else
        {
            SoundManager.StopSoundLayer(SoundLayer.Music);
            SoundManager.MuteSoundLayer(SoundLayer.Music);
        }
        SyncButton();
    }

    public void ToggleNotifications()
    {
        Settings.isGettingNotifications = !Settings.isGettingNotifications;
        SyncButton();
    }

    public void RestorePurchases()
    {
        PSDKManager.i.RestorePurchases();
    }

}

// Stand-ins for Rooster, the maker's shared library, which this project cannot have: small working replacements
// for the calls the game makes. The ad and sign-in services are not rebuilt: those stand-ins do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rooster
{
    public static class PoolUtils
    {
        static readonly Dictionary<GameObject, List<GameObject>> pools = new();

        // Reuses an inactive clone of the prefab or makes one, places it, then activates it.
        public static T Spawn<T>(Transform prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            if (!pools.TryGetValue(prefab.gameObject, out var pool)) pools[prefab.gameObject] = pool = new List<GameObject>();
            var item = pool.FirstOrDefault(g => !g.activeSelf);
            if (item == null) pool.Add(item = Object.Instantiate(prefab.gameObject, position, rotation));
            item.transform.position = position;
            item.transform.rotation = rotation;
            item.SetActive(true);
            return item.GetComponent<T>();
        }

        public static T Spawn<T>(string prefabName, Vector3 position, Quaternion rotation) where T : Component =>
            Spawn<T>(Engine.objects.First(g => g.name == prefabName).transform, position, rotation);

        public static void Despawn(Transform item) => item.gameObject.SetActive(false);
    }

    public class SoundManager
    {
        public static readonly SoundManager Instance = new();
        public bool IsMusicOn => PlayerPrefs.GetInt("music_on") == 1;
        public bool IsSoundOn => PlayerPrefs.GetInt("sound_on") == 1;
        public void MusicOn() => PlayerPrefs.SetInt("music_on", 1);
        public void MusicOff() => PlayerPrefs.SetInt("music_on", 0);
        public void SoundOn() => PlayerPrefs.SetInt("sound_on", 1);
        public void SoundOff() => PlayerPrefs.SetInt("sound_on", 0);

        // There is no audio device: a clip that would play is printed by name.
        public void PlayMusic(string clip) { if (IsMusicOn) Console.WriteLine(clip); }
        public void PlaySound(string clip) { if (IsSoundOn) Console.WriteLine(clip); }
    }

    public class RoosterPopupExit : MonoBehaviour
    {
        public void Show() => gameObject.SetActive(true);
    }

    public class AdmobManager
    {
        public static readonly AdmobManager Instance = new();
        public void ShowBanner() { }
        public void HideBanner() { }
        public void RequestInterstitial() { }
        // No ad is shown: the callback runs at once, as when an ad is closed.
        public void ShowInterstitial(Action closed) => closed();
    }

    public class RoosterAdManager
    {
        public static readonly RoosterAdManager Instance = new();
        public void PingServer() { }
    }

    public static class GooglePlus2x
    {
        public static void showGooglePlus() { }
    }
}

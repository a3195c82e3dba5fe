/*
 * Loads the snow effect once, on demand, and lets the player switch it on or off. Init uses a
 * static three-state flag so that only the first call starts a coroutine. That coroutine loads the
 * asset bundle, spawns the particle prefab under the main camera and a separate winds object,
 * keeps both across scene loads, and unloads the bundle. It then applies the saved on/off
 * preference, marks the state initialised and raises OnInitialised. IsOn reads and writes that
 * preference and shows or hides both objects.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;

public class SnowParticleEmitter : MonoBehaviour
{
    public delegate void OnParticleEmitterInitialisedHandler();
    public static event OnParticleEmitterInitialisedHandler OnInitialised;

    private enum State
    {
        UNINITIALISED,
        INITIALISING,
        INITIALISED
    }

    private static State _currentInitState = State.UNINITIALISED;

    public static bool AllowPondParticles = false;
    private static SnowParticleEmitter _obj;

    public const string ALLOW_POND_PARTICLES_JSON_KEY = "allowSnow";

    private GameObject _windsContainer;

    /*************************************************************************/

    private const string PLAYER_PREFS_IS_ON_KEY = "IsSnowOn";
    private const int PLAYER_PREFS_TRUE	= 1;
    private const int PLAYER_PREFS_FALSE = 0;

    /*************************************************************************/

    public static void Init()
    {
        // Only the UNINITIALISED state starts loading. INITIALISING blocks repeat calls while
        // loading. If the bundle reports an error, the state is never changed again, so later
        // calls do nothing.
        if(_currentInitState == State.UNINITIALISED)
        {
            _currentInitState = State.INITIALISING;

            CoroutineUtility.StartCoroutineImmediate(LoadAssetBundleAndInstantiatePrefabs());
        }
    }

    private static IEnumerator LoadAssetBundleAndInstantiatePrefabs()
    {
        yield return AssetBundleManager.LoadAssetBundle("zksnow", (AssetBundle ab, string error) =>
        {
            if(string.IsNullOrEmpty(error) == true)
            {
                // Spawn particles
                GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("zksnow", "SnowParticleSystem", false);
                // The prefab's root must carry a SnowParticleEmitter, because that component, not
                // the GameObject, becomes the shared _obj.
                _obj = GameObject.Instantiate<GameObject>(prefab).GetComponent<SnowParticleEmitter>();
                GameObject.DontDestroyOnLoad(_obj);
                // As a child of the main camera it moves with the view. It is then placed at world
                // z 400.
                _obj.transform.SetParent(Camera.main.transform);
                _obj.transform.position = new Vector3(0,0, 400);

                // Spawn winds
                GameObject windPrefab = AssetBundleManager.LoadAsset<GameObject>("zksnow", "SnowWinds", false);
                // The winds object is not parented to the camera and stays at the world origin.
                _obj._windsContainer = GameObject.Instantiate(windPrefab);
                GameObject.DontDestroyOnLoad(_obj._windsContainer);
                _obj._windsContainer.transform.position = Vector3.zero;

                // Tidy up
                AssetBundleManager.UnloadAssetBundle("zksnow", false);

                // With no saved key, snow defaults to on. Assigning IsOn here also writes the
                // preference and activates or hides both spawned objects.
                IsOn = PlayerPrefs.HasKey(PLAYER_PREFS_IS_ON_KEY) ? PlayerPrefs.GetInt(PLAYER_PREFS_IS_ON_KEY) == PLAYER_PREFS_TRUE : true;

                // The state is set before the event fires, so handlers already see Initialised as
                // true.
                _currentInitState = State.INITIALISED;

                if(OnInitialised != null)
                {
                    OnInitialised();
                }
            }
        });
    }

    public static bool Initialised
    {
        get { return _currentInitState == State.INITIALISED; }
    }

    public static bool IsOn
    {
        get
        {
            // PlayerPrefs.GetInt returns 0 when the key is absent, so the getter reports off until
            // a value is saved.
            return PlayerPrefs.GetInt(PLAYER_PREFS_IS_ON_KEY) == PLAYER_PREFS_TRUE;
        }

        set
        {
            if(value == true)
            {
                PlayerPrefs.SetInt(PLAYER_PREFS_IS_ON_KEY, PLAYER_PREFS_TRUE);
            }
            else
            {
                PlayerPrefs.SetInt(PLAYER_PREFS_IS_ON_KEY, PLAYER_PREFS_FALSE);
            }

            // The setter uses _obj and its winds object, so it must only be set after loading has
            // spawned them.
            _obj._windsContainer.gameObject.SetActive(value);
            _obj.gameObject.SetActive(value);
        }
    }
}

/*
 * Runs the store menu. On start it instantiates purchase buttons for German planes, British planes
 * and loot boxes under their grids, then hides those three pages. Each navigation method shows one
 * page, hides the other pages and the main scroll, and plays that page's intro animation. It
 * remembers the animation's base name so CloseCurrentMenu can play the matching outro. SnapToPlane
 * opens the right nation's page and scrolls to a plane's button.
 */
using System;
using UnityEngine;

public class UIStoreController : MonoBehaviour
{
    [Serializable]
    public class ItemToPurchasePlaneButton
    {
        public GameObject storePlanePrefab;
        public IAPType iAPType;
        public PlaneModelType planeModelType;
        public Sprite displayImage;
    }

    /// <summary>
    /// Filled on first access by a scene search; while none is found, each access searches again
    /// and returns null.
    /// </summary>
    private static UIStoreController instance;
    public static UIStoreController Instance
    {
        get
        {
            if ( instance == null )
            {
                instance = FindObjectOfType<UIStoreController>();
            }
            return instance;
        }
    }

    public Animator menuAnimator;
    /// <summary>
    /// Base name of the open page's animation; Outro is appended on close, after which the name is
    /// cleared.
    /// </summary>
    private string lastAnimationPlayed;
    
    public GameObject germanRoot;
    public GameObject germanGrid;

    public GameObject britishRoot;
    public GameObject britishGrid;

    public GameObject lootboxRoot;
    public GameObject lootboxGrid;

    public GameObject mainScrollRoot;
    public UIButtonScrollThoughList uIButtonScrollThoughListMainMenu;
    public UIButtonScrollThoughList uIButtonScrollThoughListGerman;
    public UIButtonScrollThoughList uIButtonScrollThoughListBritish;
    /// <summary>
    /// The index of each entry matches the order its button was spawned in the grid, which
    /// SnapToPlane relies on when it passes an index to SnapToIndex.
    /// </summary>
    public ItemToPurchasePlaneButton[] germanPlanesButtons;
    public ItemToPurchasePlaneButton[] britishPlanesButtons;
    public ItemToPurchasePlaneButton[] lootboxButtons;

    public IAPRequestController removeAdsButton;
    public IAPRequestController comboButton;

    public GameObject purchaseCompleteFeedback;
    public AudioSource purchaseCompleteAudio;

    // Start is called before the first frame update AKA How to instantiate and object set parent
    void Start()
    {
        SpawnPlaneButtons( germanGrid, germanPlanesButtons );
        SpawnPlaneButtons( britishGrid, britishPlanesButtons );
        SpawnPlaneButtons( lootboxGrid, lootboxButtons );

        // All three pages start hidden; a navigation method turns one on.
        germanRoot.SetActive( false );
        britishRoot.SetActive( false );
        lootboxRoot.SetActive( false );

        // These two buttons are not spawned from the arrays, so their displays are refreshed here
        // directly.
        removeAdsButton.RefreshDisplay();
        comboButton.RefreshDisplay();
    }

    public void SpawnPlaneButtons( GameObject _GridToSpawnUnder, ItemToPurchasePlaneButton[] _PlaneButtonToSpawn )
    {
        for ( int i = 0; i < _PlaneButtonToSpawn.Length; i++ )
        {
            GameObject _go = Instantiate ( _PlaneButtonToSpawn [ i ].storePlanePrefab );
            // Passing false keeps the prefab's local values rather than its world position, so the
            // grid can lay it out.
            _go.transform.SetParent ( _GridToSpawnUnder.transform, false );
            // Each prefab is expected to carry an IAPRequestController. The entry's product, plane
            // model and image are copied onto it before its display is refreshed.
            IAPRequestController _planeRequestController = _go.GetComponent<IAPRequestController>();
            _planeRequestController.iapType = _PlaneButtonToSpawn [ i ].iAPType;
            _planeRequestController.planeModelType = _PlaneButtonToSpawn [ i ].planeModelType;
            _planeRequestController.displayImage.sprite = _PlaneButtonToSpawn[ i ].displayImage;
            _planeRequestController.RefreshDisplay();
        }
    }

    public void SnapToPlane ( PlaneModelType _PlaneModeType )
    {
        if ( PlaneManager.Instance.IsThisPlaneBritish ( _PlaneModeType ) )
        {
            GoToBritishPlanes();
            // If several entries share the model, each match snaps in turn and the last one is
            // where the list ends up.
            for ( int i = 0; i < britishPlanesButtons.Length; ++ i )
            {
                if ( britishPlanesButtons[ i ].planeModelType == _PlaneModeType )
                {
                    uIButtonScrollThoughListBritish.SnapToIndex( i );
                }
            }
        }
        else
        {
            GoToGermanPlanes();
            for ( int i = 0; i < germanPlanesButtons.Length; ++i )
            {
                if ( germanPlanesButtons [ i ].planeModelType == _PlaneModeType )
                {
                    uIButtonScrollThoughListGerman.SnapToIndex( i );
                }
            }
        }
    }

    public void SnapToMainPage()
    {
        uIButtonScrollThoughListMainMenu.SnapToIndex( 0 );     
    }

    public void SnapToLootBox()
    {
        GoToLootBox();
    }

    public void GoToBritishPlanes()
    {
        // The other two pages are hidden first, so only the British page of the three is active
        // afterwards.
        if ( germanRoot.activeSelf == true )
        {
            germanRoot.SetActive( false );
        }

        if ( lootboxRoot.activeSelf == true )
        {
            lootboxRoot.SetActive( false );
        }

        if ( britishRoot.activeSelf == false )
        {
            britishRoot.SetActive( true );
        }

        mainScrollRoot.SetActive( false );
        
        // The main list moves to index 1 for both nation pages, while GoToLootBox moves it to
        // index 0.
        uIButtonScrollThoughListMainMenu.SnapToIndex( 1 );
        menuAnimator.Play( "Store_GridBritishPlanesIntro" );

        // Stored without the Intro suffix so CloseCurrentMenu can append Outro.
        lastAnimationPlayed = "Store_GridBritishPlanes";
    }

    public void GoToGermanPlanes()
    {

        if ( britishRoot.activeSelf == true )
        {
            britishRoot.SetActive( false );
        }

        if ( lootboxRoot.activeSelf == true )
        {
            lootboxRoot.SetActive( false );
        }

        if ( germanRoot.activeSelf == false )
        {
            germanRoot.SetActive( true );
        }

        mainScrollRoot.SetActive( false );

        uIButtonScrollThoughListMainMenu.SnapToIndex( 1 );
        menuAnimator.Play( "Store_GridGermanPlanesIntro" );

        lastAnimationPlayed = "Store_GridGermanPlanes";
    }

    public void GoToLootBox()
    {
        if ( britishRoot.activeSelf == true )
        {
            britishRoot.SetActive( false );
        }

        if ( germanRoot.activeSelf == true )
        {
            germanRoot.SetActive( false );
        }

        if ( lootboxRoot.activeSelf == false )
        {
            lootboxRoot.SetActive( true );
        }

        mainScrollRoot.SetActive( false );

        SnapToMainPage();
        menuAnimator.Play( "Store_GridLootBoxesIntro" );

        lastAnimationPlayed = "Store_GridLootBoxes";
    }

    public void CloseCurrentMenu()
    {
        mainScrollRoot.SetActive( true );
        // Plays the outro that matches the page opened last, then clears the name.
        menuAnimator.Play( lastAnimationPlayed + "Outro");
        lastAnimationPlayed = string.Empty;
    }

    public void ShowPurchaseComplete()
    {
        purchaseCompleteFeedback.SetActive( true );
        // Sound plays only when the AudioSource component is enabled; the feedback object is shown
        // either way.
        if ( purchaseCompleteAudio.enabled == true )
        {
            purchaseCompleteAudio.Play();
        }
    }
}

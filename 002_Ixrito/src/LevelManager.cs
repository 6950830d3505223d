/*
 * Builds the ordered list of levels from the configured stores, one item per frame, and answers
 * lookups by level ID or button index. After Go, Update walks each store's ObjectList through
 * LoadNextTexture. That method adds the item, attaches its LevelSettings and, on the first run
 * only, loads its bitmap into a static cache shared by every instance. IsReady turns true once
 * every store is done, and lookups see the list as built so far.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrito.Persistence;
using Ixrito.Core;

public class LevelManager : MonoBehaviour {
    [SerializeField] LevelStore[] _levelStore;
    int _currentStore;
    /// <summary>
    /// One-based position in the current store's ObjectList; LoadNextTexture subtracts one before
    /// indexing.
    /// </summary>
    int _currentTexture;
    bool _skipBitmap;
    enum STATE { LIMBO, LOADING, IDLE };
    STATE _state;
    bool _go;
    bool _loadingTexturesDone;
    List<LevelStoreItem> _levelItemList = new List<LevelStoreItem>();

    /// <summary>
    /// The cache is static, so bitmaps loaded once stay available to later instances; _skipBitmap
    /// keeps a later run from adding them twice.
    /// </summary>
    static List<LevelBitmap> _bitmaps = new List<LevelBitmap>();

    static string _bitmapPath = "Levels/Bitmaps/";

    public void Go() {
        _go = true;
    }

    public bool IsReady() {
        return _state == STATE.IDLE;
    }

    public string GetNextLevelID(string currentLevelID) {
        string nextLevelID = currentLevelID;
        bool found = false;
        // The loop stops one short of the end so i+1 is always valid; for the last level or an
        // unknown ID, the ID passed in is returned.
        for(int i = 0, count = _levelItemList.Count - 1; i < count && !found; i++) {
            if(_levelItemList[i].Lock.ID.Equals(currentLevelID)) {
                nextLevelID = _levelItemList[i+1].Lock.ID;
                found = true;
            }
        }
        return nextLevelID;
    }

    public int GetLevelButtonID(string id) {
        int buttonID = -1;
        bool found = false;
        for(int i = 0; !found && i < _levelItemList.Count; i++) {
            if(_levelItemList[i].Lock.ID.CompareTo(id) == 0) {
                found = true;
                buttonID = i;
            }
        }
        return buttonID;
    }

    /// <summary>
    /// Every level is scanned and the last unlocked one in list order wins, even when earlier
    /// levels are locked; with none unlocked the result is T_001.
    /// </summary>
    public string HighestUnlockedLevel() {
        string highestUnlockedID = "T_001";
        ItemLock itemLock;
        for(int i = 0; i < _levelItemList.Count; i++) {
            itemLock = _levelItemList[i].Lock;
            if(!PersistenceManager<SyncData>.ItemIsLocked(itemLock)) {
                highestUnlockedID = itemLock.ID;
            }
        }
        return highestUnlockedID;
    }

    public string GetLevelID(int buttonID) {
        string id = "T_001";
        if(buttonID >= 0 && buttonID < _levelItemList.Count) {
            id = _levelItemList[buttonID].Lock.ID;
        }
        return id;
    }

    /// <summary>
    /// An out-of-range index counts as locked.
    /// </summary>
    public bool Locked(int buttonID) {
        bool locked = true;
        if(buttonID >= 0 && buttonID < _levelItemList.Count) {
            locked = PersistenceManager<SyncData>.ItemIsLocked(_levelItemList[buttonID].Lock);
        }
        return locked;
    }

    /// <summary>
    /// Linear search of the static cache; it returns null when no bitmap has that ID, including
    /// before any loading has run.
    /// </summary>
    public static LevelBitmap GetBitmap(string id) {
        LevelBitmap lb = null;
        int count;
        bool found = false;
        count = _bitmaps.Count;
        for(int i = 0; !found && i < count; i++) {
            lb = _bitmaps[i];
            if(lb.ID.Equals(id)) {
                found = true;
            }
        }
        if(!found) {
            lb = null;
        }
        return lb;
    }

    /// <summary>
    /// Loads the texture from Resources on each call rather than from the bitmap cache.
    /// </summary>
    public Texture2D GetTexture(string id) {
        Texture2D tex = null;
        bool found = false;
        for(int i = 0; !found && i < _levelItemList.Count; i++) {
            if(_levelItemList[i].Lock.ID.CompareTo(id) == 0) {
                found = true;
                Debug.Log("Load bitmap:" + id);
                tex = Resources.Load(_bitmapPath + _levelItemList[i].Settings.BitmapName) as Texture2D;
            }
        }
        return tex;
    }

    void Update() {
        switch(_state) {
            case STATE.LIMBO:
                if(_go) {
                    _go = false;
                    _loadingTexturesDone = false;
                    _currentStore = 0;
                    _currentTexture = 1;
                    // If an earlier run already filled the static cache, this run only rebuilds
                    // the level list.
                    _skipBitmap = _bitmaps.Count > 0;
                    _state = STATE.LOADING;
                }
                break;
            case STATE.LOADING:
                // A false result ends the current store. That happens when its items run out, and
                // also when an item is null or lacks LevelSettings, so such an item cuts its store
                // short and the next store starts.
                _loadingTexturesDone = !LoadNextTexture(_levelStore[_currentStore]);
                if(_loadingTexturesDone) {
                    _currentStore++;
                    if(_currentStore < _levelStore.Length) {
                        _loadingTexturesDone = false;
                        _currentTexture = 1;
                    }
                    else {
                        _state = STATE.IDLE;
                    }
                }
                break;
            case STATE.IDLE:
                break;
        }
    }

    bool LoadNextTexture(LevelStore levelStore) {
        LevelSettings levelSettings;
        bool returnValue = false;
        if(_currentTexture > 0 && _currentTexture <= levelStore.ObjectList.Count) {
            int i = _currentTexture - 1;
            LevelBitmap lb;
            LevelStoreItem levelItem = levelStore.ObjectList[i];
            if(levelItem != null) {
                // The item is added before its settings are checked, so an item without
                // LevelSettings still gets a button index, but Settings is not assigned here.
                _levelItemList.Add(levelItem);
                levelSettings = levelItem.GetComponentInChildren<LevelSettings>();
                if(levelSettings != null) {
                    levelItem.Settings = levelSettings;

                    returnValue = true;
                    if(!_skipBitmap) {
                        lb = new LevelBitmap();
                        lb.ID = levelItem.Lock.ID;
                        lb.SetBitmap(Resources.Load(_bitmapPath + levelSettings.BitmapName) as Texture2D);
                        _bitmaps.Add(lb);
                    }
                }
            }
            _currentTexture++;
        }
        return returnValue;
    }

    public static Texture2D GetLevelTexture(string bitmapName) {
        Texture2D tex = null;
        tex = Resources.Load(_bitmapPath + bitmapName) as Texture2D;
        return tex;
    }

    public LevelStoreItem GetStoreItem(string levelID) {
        LevelStoreItem lsi = null;
        // The last match is kept, so with duplicate IDs the later entry wins, while
        // GetLevelButtonID returns the first.
        for(int i = _levelItemList.Count, j = 0; j < i; j++) {
            if(_levelItemList[j].Lock.ID.Equals(levelID)) {
                lsi = _levelItemList[j];
            }
        }
        return lsi;
    }

    public LevelSettings GetSettings(string levelID) {
        LevelSettings ls = null;
        for(int i = _levelItemList.Count, j = 0; j < i; j++) {
            if(_levelItemList[j].Lock.ID.Equals(levelID)) {
                ls = _levelItemList[j].Settings;
            }
        }
        return ls;
    }

    public int TotalLevels() {
        // The count grows by one per frame while loading, so it is final only once IsReady is
        // true.
        int total = 0;
        if(_levelItemList != null) {
            total = _levelItemList.Count;
        }
        return total;
    }

    public Ixrito.Persistence.ItemLock GetLock(int index) {
        Ixrito.Persistence.ItemLock itemLock = null;
        if(index >= 0 && index < _levelItemList.Count) {
            itemLock = _levelItemList[index].Lock;
        }
        return itemLock;
    }
}

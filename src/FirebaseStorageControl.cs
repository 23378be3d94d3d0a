/*
 * Keeps player progress in Firebase Storage under a per-player account. Init turns a local id into
 * email and password credentials and signs in, creating the account if sign-in fails. On success
 * it builds per-user storage references; these stay null until then, so uploads and downloads
 * depend on sign-in finishing first. It then either downloads the cloud save, when this device may
 * not upload, or uploads the local one, and separately fetches a cross-promo sync file. Downloaded
 * bytes wait in cloudSaveData until RestoreFromCloud copies them into GameManager's player data
 * objects.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Scripts.Utilities;

using Firebase.Auth;
using Firebase.Storage;

public class FirebaseStorageControl : MonoBehaviour {
    private string firebaseStorageLocation = "gs://YOUR_FIREBASE_PROJECT.appspot.com/";
    private string localUserId;
    private string userMail;
    private string userPassword;

    private bool signed;

    /// <summary>
    /// Write-only property: every assignment also pushes the flag into GameManager, so both stay
    /// equal. Reads use the field signed.
    /// </summary>
    private bool Signed {
        set {
            signed = value;
            gameManager.IsFirebaseUserSigned = signed;
        }
    }

    /// <summary>
    /// Set once by Init so credentials are derived and sign-in is started only once per instance.
    /// </summary>
    private bool inited;

    /// <summary>
    /// Null until a download succeeds. If RestoreFromCloud runs earlier, the MemoryStream
    /// constructor throws inside SetSavedData's try, so the restore only logs and returns.
    /// </summary>
    private byte[] cloudSaveData;

    private FirebaseStorage storage;
    private FirebaseUser user;
    private StorageReference storageRef,
                             flippyKnifeStorageReference,
                             flippyFriendsSyncDataStorageReference,
                             arsyncStorageReference;
    private FirebaseAuth auth;

    private WaitForSeconds wait1s;

    public bool Synced { get; private set; }

    public bool Downloaded { get; private set; }
    public bool Authenticated { get; private set; }

    private GameManager gameManager;
    private GuiManager guiManager;
    private FirebaseRemoteConfigControl firebaseRemoteConfigControl;


    /// <summary>
    /// Awake runs before Start, so auth and the services are ready when Start calls Init.
    /// </summary>
    void Awake () {
        wait1s = new WaitForSeconds( 1 );

        gameManager = ServiceProvider.GameManager;
        guiManager = ServiceProvider.GuiManager;
        firebaseRemoteConfigControl = ServiceProvider.FirebaseRemoteConfigControl;

        storage = FirebaseStorage.GetInstance( firebaseStorageLocation );
        storageRef = storage.GetReferenceFromUrl( firebaseStorageLocation );
        auth = FirebaseAuth.DefaultInstance;
    }

    void Start () {
        // init on start - для возможенй повторного вызова создания класса
        string localUserId = PlayerPrefs.GetString( "localUserId" );
        // An empty or missing stored id skips sign-in until a caller passes an id to Init.
        if (!string.IsNullOrEmpty( localUserId )) {
            Init( localUserId );
        }
    }

    public void Init ( string id ) {
        if (inited) {
            return;
        }

        localUserId = id;
        userMail = string.Format( "{0}@users.example", GetValidId( localUserId ) );
        userPassword = string.Format( "{0}", localUserId );

        // Stored so Start can sign the same player in on the next launch.
        PlayerPrefs.SetString( "localUserId", localUserId );

        inited = true;
        // This is set before sign-in completes, so it means Init ran, not that the account is
        // signed in.
        Authenticated = true;

        StartCoroutine( SignIn() );
    }

    /// <summary>
    /// The task is polled each frame by WaitUntil. Any fault, not just a missing account, leads to
    /// CreateUser. A cancel stops here with signed left false, so every later cloud call does
    /// nothing.
    /// </summary>
    IEnumerator SignIn () {
        var task = auth.SignInWithEmailAndPasswordAsync( userMail, userPassword );
        yield return new WaitUntil( () => task.IsCompleted );
        if (task.IsCanceled) {
            Debug.LogError( "SignIn was canceled." );
        }
        else if (task.IsFaulted) {
            Debug.LogError( "SignIn encountered an error: " + task.Exception );

            // попытка создать нового юзера
            StartCoroutine( CreateUser() );
        }
        else {
            user = task.Result;
            Signed = true;
            Debug.LogFormat( "User signed in successfully: {0} ({1})", user.DisplayName, user.UserId );
            SignInComplete();
        }
    }

    /// <summary>
    /// A failure is only logged, with no retry, leaving signed false.
    /// </summary>
    IEnumerator CreateUser () {
        var task = auth.CreateUserWithEmailAndPasswordAsync( userMail, userPassword );
        yield return new WaitUntil( () => task.IsCompleted );
        if (task.IsCanceled) {
            Debug.LogError( "CreateUser was canceled." );
        }
        else if (task.IsFaulted) {
            Debug.LogError( "CreateUser encountered an error: " + task.Exception );
        }
        else {
            user = task.Result;
            Signed = true;
            Debug.LogFormat( "Create User successfully: {0} ({1})", user.DisplayName, user.UserId );
            CreateUserComplete();
        }
    }

    /// <summary>
    /// Builds three paths under users/{uid}/: one named by the local id that holds the main save,
    /// "arsync" and "flippyFriendsSyncData". The user must be set, so this only runs after a
    /// successful sign-in or account creation.
    /// </summary>
    void SaveReferences () {
        string reference = string.Format( "{0}users/{1}/{2}", firebaseStorageLocation, user.UserId, localUserId );
        flippyKnifeStorageReference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl( reference );

        string arsyncPath = string.Format( "{0}users/{1}/{2}", firebaseStorageLocation, user.UserId, "arsync" );
        arsyncStorageReference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl( arsyncPath );

        string flippyFriedsPathSource = string.Format( "{0}users/{1}/{2}", firebaseStorageLocation, user.UserId,
            "flippyFriendsSyncData" );
        flippyFriendsSyncDataStorageReference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(
            flippyFriedsPathSource );
    }

    #region Cloud

    public void SaveInCloud () {
        // сохраняем только если было проведено хоть одно действие в игре.
        if (!gameManager.IsInternetAvaliable() || !gameManager.playerDataU3.allowUpload ||
            gameManager.playerData.nextTapTutor) {
            return;
        }

        // The upload coroutine also checks signed, so calling this before sign-in does nothing.
        StartCoroutine( UploadCloudSaveToFirebaseStorage() );
    }

    public void DownloadFromCloud () {
        StartCoroutine( DownloadCloudSaveFromFirebaseStorage() );
    }

    public void RestoreFromCloud () {
        SetSavedData();
    }

    void DownloadFromCloudComplete () {
        gameManager.NeedCloudRestorePopUp();
    }

    /// <summary>
    /// References come first because both branches and the sync need them. A device that may not
    /// upload pulls the cloud save instead of overwriting it. The sync runs either way.
    /// </summary>
    void SignInComplete () {
        SaveReferences();

        // если разрешено загружать данные
        if (!gameManager.playerDataU3.allowUpload) {
            DownloadFromCloud();
        }
        else {
            SaveInCloud();
        }

        SyncFromCloud();
    }

    /// <summary>
    /// A new account has no cloud save yet, so this device becomes the uploader.
    /// </summary>
    void CreateUserComplete () {
        SaveReferences();
        // если отсутствие юзера, то создаем нового и разрешаем загружать данные с этого устройства
        gameManager.playerDataU3.allowUpload = true;
        SaveInCloud();
    }

    void SyncFromCloud () {
        if (CrossPromoControl.Instance.IsCrossPromoAvailable()) {
            StartCoroutine( SyncDataFromFirebaseStorage() );
        }
        else {
            // Without cross-promo there is nothing to fetch, so Synced is set at once and code
            // waiting on it is not left blocked.
            Synced = true;
        }
    }

    /// <summary>
    /// When not signed or serialization fails, the coroutine ends without calling CloudCallback.
    /// </summary>
    IEnumerator UploadCloudSaveToFirebaseStorage () {
        byte[] saves;

        if (signed && GetSavedData( out saves )) {
            var task = flippyKnifeStorageReference.PutBytesAsync( saves );
            yield return new WaitUntil( () => task.IsCompleted );

            if (task.IsFaulted) {
                Debug.Log( task.Exception.ToString() );
                guiManager.CloudCallback( CloudResult.Error );
            }
            else {
                Debug.Log( "Finished uploading..." );
                guiManager.CloudCallback( CloudResult.Saved );
            }
        }
    }

    IEnumerator DownloadCloudSaveFromFirebaseStorage () {
        if (signed) {
            // Downloads are capped at 1 * 1024 * 1024 = 1,048,576 bytes, so a larger object makes
            // the task fault.
            var task = flippyKnifeStorageReference.GetBytesAsync( 1 * 1024 * 1024 );
            yield return new WaitUntil( () => task.IsCompleted );

            if (task.IsFaulted) {
                Debug.Log( task.Exception.ToString() );
                guiManager.CloudCallback( CloudResult.Unavailable );

                // когда нет такого юзера, создаем его и сохраняем данные
                // (only when no cloud save is there yet: any other failure keeps the cloud save)
                StorageException error = task.Exception.GetBaseException() as StorageException;
                if (error != null && error.ErrorCode == StorageException.ErrorObjectNotFound) {
                    StartCoroutine( UploadCloudSaveToFirebaseStorage() );
                }
            }
            else {
                // The bytes are kept, not applied: GameManager is asked about a restore popup, and
                // RestoreFromCloud applies them later.
                cloudSaveData = task.Result;
                DownloadFromCloudComplete();

                Debug.Log( "Finished downloading..." );
                guiManager.CloudCallback( CloudResult.Downloaded );

                Downloaded = true;
            }
        }
    }

    /// <summary>
    /// The sync file is a gzip-compressed BinaryFormatter stream, read through a SaveTypesBinder
    /// built for FlippyFriendsSyncData. When not signed, Synced stays false.
    /// </summary>
    IEnumerator SyncDataFromFirebaseStorage () {
        if (signed) {
            var syncTask = flippyFriendsSyncDataStorageReference.GetBytesAsync( 1 * 1024 * 1024 );
            yield return new WaitUntil( () => syncTask.IsCompleted );
            if (syncTask.IsFaulted) {
                Debug.Log( syncTask.Exception.ToString() );
            }
            else {
                byte[] saves = syncTask.Result;
                Debug.Log( "Finished downloading flippyFriendsSyncData..." + saves.Length + " bytes" );

                FlippyFriendsSyncData cloudSave = new FlippyFriendsSyncData ();
                try {
                    BinaryFormatter bf = new BinaryFormatter ();
                    bf.Binder = new SaveTypesBinder( typeof( FlippyFriendsSyncData ) );
                    using( MemoryStream outStream = new MemoryStream(saves) ) {
                        using( var zip = new System.IO.Compression.GZipStream( outStream,
                                     System.IO.Compression.CompressionMode.Decompress ) ) {
                            cloudSave = (FlippyFriendsSyncData)bf.Deserialize( zip );
                        }
                    }

                    if (cloudSave.isFlippyFriendsPlayed) {
                        CrossPromoControl.Instance.SetKnife();
                    }
                }
                catch (Exception ex) {
                    Debug.LogError( "Failed to deserialize FlippyFriendsSyncData. Reason: " + ex.Message );
                }
            }

            // This is reached after a failed download or deserialization too, so Synced means the
            // attempt finished, not that data arrived.
            Synced = true;
        }
    }

    #endregion

    #region Saves

    /// <summary>
    /// Snapshots six player data objects into one CloudSave, serialized without compression, unlike
    /// the sync file. On failure it returns false with an empty array.
    /// </summary>
    bool GetSavedData ( out byte[] saves ) {
        saves = new byte[0];

        bool ret = false;

        MemoryStream outStream = new MemoryStream();
        BinaryFormatter bf = new BinaryFormatter();
        try {
            bf.Serialize( outStream, new CloudSave( gameManager.playerData, gameManager.playerDataU2,
                gameManager.playerDataU4, gameManager.playerDataU5, gameManager.playerDataU7,
                gameManager.playerDataU8) );

            saves = outStream.ToArray();
            ret = true;
        }
        catch (Exception ex) {
            Debug.LogError( "Failed to serialize CloudSaveBinary. Reason: " + ex.Message );
        }

        return ret;
    }
    
    bool GetSyncData ( out byte[] sync ) {
        sync = new byte[0];

        bool ret = false;

        MemoryStream outStream = new MemoryStream();
        BinaryFormatter bf = new BinaryFormatter();
        try {
            bf.Serialize( outStream, new FlippyKnifeSyncData(
                gameManager.playerDataU7) );

            sync = outStream.ToArray();
            ret = true;
        }
        catch (Exception ex) {
            Debug.LogError( "Failed to serialize CloudSaveBinary. Reason: " + ex.Message );
        }

        return ret;
    }

    /// <summary>
    /// A failed deserialize returns before any field is assigned, so local data stays untouched.
    /// </summary>
    void SetSavedData () {
        var playerData = gameManager.playerData;
        var playerDataU2 = gameManager.playerDataU2;
        var playerDataU4 = gameManager.playerDataU4;
        var playerDataU5 = gameManager.playerDataU5;
        var playerDataU7 = gameManager.playerDataU7;
        var playerDataU8 = gameManager.playerDataU8;
        
        CloudSave cloudSave = new CloudSave();
        try {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveTypesBinder( typeof( CloudSave ) );
            using( MemoryStream outStream = new MemoryStream(cloudSaveData) ) {
                cloudSave = (CloudSave)bf.Deserialize( outStream );
            }
        }
        catch (Exception ex) {
            Debug.LogError( "Failed to deserialize CloudSaveBinary. Reason: " + ex.Message );
            return;
        }

        // сохраняем хешированные данные
        playerData.coins = cloudSave.coins;
        playerData.treesMaxHeight = cloudSave.treesMaxHeight;
        playerData.treesFlagHeight = cloudSave.treesFlagHeight;
        playerData.endlessTotalObjects = cloudSave.endlessTotalObjects;
        playerData.meditationMaxThrust = cloudSave.meditationMaxThrust;
        playerData.targetMaxCombo = cloudSave.targetMaxCombo;
        playerData.gachaOpenCount = cloudSave.gachaOpenCount;
        playerData.gachaWeaponsCount = cloudSave.gachaWeaponsCount;
        playerDataU4.dailyPrizeDay = cloudSave.dailyPrizeDay;
        playerData.throws = cloudSave.throws;

        playerDataU2.allEarnedCoins = cloudSave.allEarnedCoins;
        playerDataU2.droneKickedCount = cloudSave.droneKickedCount;
        playerDataU2.goldenBagCount = cloudSave.goldenBagCount;
        playerDataU2.raceTotalObjects = cloudSave.raceTotalObjects;
        playerDataU2.raceTotalWeapons = cloudSave.raceTotalWeapons;
        playerData.noAds = cloudSave.noAds;
        playerDataU2.raceWeaponsIndex = cloudSave.raceWeaponsIndex;
        playerDataU2.raceLives = cloudSave.raceLives;
        playerDataU2.raceWeaponSaveIndex = cloudSave.raceWeaponSaveIndex;
        playerDataU5.anySubscriptionWasActivated = cloudSave.anySubscriptionWasActivated;

        playerDataU4.fightLevel = cloudSave.fightLevel;
        playerDataU4.maxFightLevel = cloudSave.maxFightLevel;
        playerDataU7.boomLevel = cloudSave.boomLevel;
        playerDataU7.maxBoomLevel = cloudSave.maxBoomLevel;
        playerDataU7.boomRocketsCount = cloudSave.boomRocketsCount;

        // Information
        playerDataU8.premiumWasActivated = cloudSave.premiumWasActivated;
        
        // сохраняем оружие
        playerData.basicWeapons.Clear();
        // Both weapon lists are replaced wholesale by the cloud arrays.
        for (int i = 0; i < cloudSave.basicWeapons.Length; i++) {
            playerData.basicWeapons.Add( cloudSave.basicWeapons[i] );
        }
        playerData.allWeapons.Clear();
        for (int i = 0; i < cloudSave.allWeapons.Length; i++) {
            playerData.allWeapons.Add( cloudSave.allWeapons[i] );
        }

        // Only the overlapping range is copied, and the list is never resized. With 12 cloud
        // states and 10 local, the first 10 are copied. With 8 cloud and 10 local, entries 8 and 9
        // keep their local values.
        int length = cloudSave.weaponStates.Length <= playerData.weaponStates.Count ? cloudSave.weaponStates.Length :
            playerData.weaponStates.Count;
        for (int i = 0; i < length; i++) {
            playerData.weaponStates[i] = (ItemState)cloudSave.weaponStates[i];
        }

        length = cloudSave.weaponsAdsPrice.Length <= playerData.weaponsAdsPrice.Count ? cloudSave.weaponsAdsPrice.Length :
            playerData.weaponsAdsPrice.Count;
        for (int i = 0; i < length; i++) {
            playerData.weaponsAdsPrice[i] = cloudSave.weaponsAdsPrice[i];
        }

        // Achievements are replaced entirely, and each stored value is cast to AchivmentState.
        playerData.achivmentStates.Clear();
        for (int i = 0; i < cloudSave.achivmentStates.Length; i++) {
            playerData.achivmentStates.Add( (AchivmentState)cloudSave.achivmentStates[i] );
        }

        // A save without subscriptionWeapons leaves the local list as it is.
        if (cloudSave.subscriptionWeapons != null) {
            playerDataU5.subscriptionWeapons.Clear();
            for (int i = 0; i < cloudSave.subscriptionWeapons.Length; i++) {
                playerDataU5.subscriptionWeapons.Add( cloudSave.subscriptionWeapons[i] );
            }
        }

        // These run after all fields are assigned, so shop and achievement data reload from the
        // restored values.
        gameManager.LoadShopData( true );
        gameManager.LoadAchievementsData();
        gameManager.SetMoney( 1 );
    }

    #endregion

    /// <summary>
    /// Concatenates the numeric code of each character, for example "ab" becomes "9798", so the
    /// result holds only digits. An empty id gives an empty string. Convert.ToInt16 throws
    /// OverflowException for characters above 32767.
    /// </summary>
    private string GetValidId ( string id ) {
        char[] characters = id.ToCharArray();
        string result = string.Empty;

        for (int i = 0; i < characters.Length; i++) {
            result += Convert.ToInt16( characters[i] );
        }

        return result;
    }


    /// <summary>
    /// On regaining focus while signed, the sync reruns only if more than 20 seconds have passed
    /// since LastFocusTime and PushButtonGetGame is set. Clearing the flag makes it run once per
    /// button press.
    /// </summary>
    private void OnApplicationFocus ( bool hasFocus ) {
        if (hasFocus && signed) {
            double diff = ( DateTime.Now - gameManager.LastFocusTime ).TotalSeconds;
            if (diff > 20 && CrossPromoControl.Instance.PushButtonGetGame) {
                SyncFromCloud();
                CrossPromoControl.Instance.PushButtonGetGame = false;
            }
        }
    }
}

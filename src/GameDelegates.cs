namespace CockFighter
{
    // Event shapes of the client managers (namespace CockFighter, so client, server and shared code see them).

    public delegate void ChangeAppState(Enumerators.ApplicationState state);

    public delegate void SceneChanged();

    // Raised with a string, int, bool, GlobalMessage or null, by event.
    public delegate void ChangePlayerData(object data);

    public delegate void ChangeDataSingle(bool isFC, int newValue);

    public delegate void ChangePlayerDataArray(object[] data);

    public delegate void SyncronizeData(Enumerators.DataSyncType type, object data);

    public delegate void ChangeData();

    public delegate void ClientNetworkEvent();

    /// <summary>
    /// params lets raisers pass loose values; handlers read them by position, so raiser and handler
    /// must agree on the order.
    /// </summary>
    public delegate void ClientNetworkDataEvent(params object[] data);

    public delegate void Login(bool success);

    public delegate void ChangeHolder(PlayerLight oldHolder, PlayerLight newHolder);

    public delegate void ChangeBirdEvent(Bird bird);

    public delegate void ChangeEvents(int operationIndex);

    public delegate void DamageEvents(bool player, int damage, bool ko);

    // TimerManager.ServerTimeUpdate handlers (WagerPage subscribes with new DateTimeUpdate(...)).
    public delegate void DateTimeUpdate(System.DateTime serverTime);
}

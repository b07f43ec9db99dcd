// What part of the signed-in user's information has changed (PlayerInfo.OnPlayerInfoChanged).
public enum InfoChangeType
{
    NullInfo,
    PersonaInfo,
    AccountInfo,
}

public delegate void OnPlayerInfoChangedEvent(InfoChangeType infoChangeType);

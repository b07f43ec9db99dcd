// The UI prefabs that ResourcesManager loads from Resources/UIPrefabs.
public enum ResourcesUiType
{
    Null,
    SelectCityAddressItemUI,
    ChangeCityPanelNew,
    ChangeCityPanelNew_Heng,
    SceneListItemUI,
    EditPublishCenterChildItemUI,
    FavourDesignerItemUI,
    FavourDesignWorkItemUI,
    ChatOppositeTextItemUI,
    ChatMyTextItemUI,
    MyWorkPublishFinishItemUI,
}

// How a design is saved: as a new work or over the current one (TbAssetsManager.AskToSave_SceneData, TbUtils.Make_UpdateWorkJson_Conv).
namespace Oblavel
{
    /// <summary>
    /// SaveNew is 0 and is what an unset value holds; reordering the members changes their numbers.
    /// </summary>
    public enum TbSaveOption
    {
        SaveNew,
        OverrideCurrent
    }
}

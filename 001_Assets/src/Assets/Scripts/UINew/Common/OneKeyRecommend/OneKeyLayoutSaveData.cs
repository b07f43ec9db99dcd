/*
 * Serializable one-key layout data: a network record of layout id and select type, and the saved
 * usage state.
 */
using UnityEngine;

[System.Serializable]
public class OneKeyLayoutNetworkData
{ 
	public string layout_id;//id
	public int layout_select_type; //序号
}

[System.Serializable]
public class OneKeyLayoutSaveData
{
	public bool  hadUsed;   //是否用了一键布局
	public Oblavel.ProductMarkerInfo marker_scripts;//第一张表-所有的一键布局,反序列化时生产一份表1
	public TbProduct_Rep_Obj item_rep_obj; //物品商品ID，数量，(序列化/反序列化),反序列化时生产一份表.
}

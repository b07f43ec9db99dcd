/*
 * Plain data holders: FBXData and MatData tie an index and sprite to an Oblavel info record plus
 * root and child ID strings, NameData and ButtonData group a head entry with child lists, and
 * SuppliersPic pairs an index with supplier info.
 */
using System.Collections.Generic;
using Oblavel;
using UnityEngine;
using UnityEngine.UI;

public class FBXData
{
	public int Index;
	public Sprite texture;
	public TbProductInfoBase info;
	public string RootID;
	public string ChildID;
}
public class MatData
{
	public bool IsHavePic;
	public int Index;
	public Sprite texture;
	public TbMattOrTexABBasicInfo info;
	public string RootID;
	public string ChildID;
	public override string ToString()
	{
		// With RootID "a" and ChildID "b" this gives "RootIda childIdb", as the labels have no
		// separator.
		return string.Format("RootId{0} childId{1}", RootID, ChildID);
    }
}
public class NameData
{
	public string ID;
	public string Head;
	public List<string> Body;
	public List<string> BodyID;
}
public class ButtonData
{
	public string ID;
	public Button RootButton;
	public List<Button> ChildButton;
	public List<string> ChildID;
}
public class NewButtonData
{
	public string ID;
	public Button B_Button;
}

public class SuppliersPic
{

	public int Index;
	public TbSupplierInfoLite info;
}

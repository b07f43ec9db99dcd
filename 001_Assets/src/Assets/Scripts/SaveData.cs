/*
 * Five static lists of ButtonData, one per category, shared by every instance and kept for the
 * app's lifetime; nothing here fills or clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SaveData : MonoBehaviour
{
    public static List<ButtonData> Button_DataGoods = new List<ButtonData>();
    public static List<ButtonData> Button_DataCollect = new List<ButtonData>();
    public static List<ButtonData> Button_DataAB = new List<ButtonData>();
    public static List<ButtonData> Button_DataVRAB = new List<ButtonData>();
    public static List<ButtonData> Button_DataBrand = new List<ButtonData>();
}

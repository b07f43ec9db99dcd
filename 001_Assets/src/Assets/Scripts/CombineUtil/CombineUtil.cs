/*
 * Groups placed products into CombineData groups and keeps the links between a product's rep
 * object, its main GameObject, its per-product CombineProductData and the group it belongs to.
 * Products are registered through AddProductToInitDataInfo, which fills product_to_join_combine
 * and object_to_Rep_obj, and the lookup methods read these two maps, so an unregistered product
 * yields null or false. AutoCombineProductsInCurrentChannel rebuilds everything: it clears the
 * cache, registers all channel products, buckets them by the floor tag under them, keeps only the
 * player's space and runs AutoCombineWithDistance per space. Join_to_Combine and UnCombine then
 * regroup one object and whatever is reached through its BaseTag attachments.
 */
using UnityEngine;
using System;
using com.welvilin;
using System.Collections.Generic;
using Oblavel.AssetBundleManager;

/// <summary>
/// Reached through TSingleton&lt;CombineUtil&gt;.Me, so the maps below are shared by every caller
/// of that instance.
/// </summary>
public class CombineUtil : TSingleton<CombineUtil> {
  private static Dictionary<string, int> tp;
  private static Dictionary<string, int> tq;
  /// <summary>
  /// Groups made by either NewCombineData overload are recorded here; ClearCombineCache destroys
  /// each one's combineObject and Object_to_Combine returns null while the list is empty.
  /// </summary>
  public List<CombineData> all_combine_list = new List<CombineData>();//所有的组合 | All combination
  /// <summary>
  /// A key is present only when origin_param succeeded for that product's main object; the value's
  /// own_combine is the group holding the product, or null when it is ungrouped.
  /// </summary>
  public Dictionary<TbProduct_Rep_Obj, CombineProductData> product_to_join_combine = new Dictionary<TbProduct_Rep_Obj, CombineProductData>();

  /// <summary>
  /// Reverse lookup from a product's main GameObject to its rep object, used by the Object_to_*
  /// methods, Join_to_Combine and UnCombine.
  /// </summary>
  public Dictionary<GameObject, TbProduct_Rep_Obj> object_to_Rep_obj = new Dictionary<GameObject, TbProduct_Rep_Obj>();
  /// <summary>
  /// 向数据列表里添加一个真实商品 | Add a real product to the data list
  /// </summary>
  public void AddProductToInitDataInfo(TbProduct_Rep_Obj rep_obj) {
    // A product that is already registered is left untouched, so its existing data and group
    // survive a repeated call.
    if (!product_to_join_combine.ContainsKey(rep_obj)) {
      CombineProductData t_combine_data = new CombineProductData();
      bool t_isok = t_combine_data.origin_param(rep_obj.P_MainAssetObject);
      // When origin_param reports failure the product is not registered at all, and later lookups
      // for it return null.
      if (t_isok) {
        product_to_join_combine.Add(rep_obj, t_combine_data);
        this.object_to_Rep_obj.Add(rep_obj.P_MainAssetObject, rep_obj);
      }
    }
  }

  /// <summary>
  /// Creates an empty group and records it in all_combine_list; callers fill it themselves.
  /// </summary>
  public CombineData NewCombineData() {
    CombineData t_combine_data = new CombineData();
    all_combine_list.Add(t_combine_data);
    return t_combine_data;
  }

  //创建一个有初始值的Combine | Create a Combine with initial values
  public CombineData NewCombineData(TbProduct_Rep_Obj rep_obj) {
    // Returns the group the product already has rather than making a second one, and null for an
    // unregistered product.
    if (product_to_join_combine.ContainsKey(rep_obj)) {
      if (product_to_join_combine[rep_obj].own_combine != null) {
        return product_to_join_combine[rep_obj].own_combine;
      } else {
        CombineData t_combine_data = new CombineData();
        all_combine_list.Add(t_combine_data);
        AddProductToCombine(rep_obj, t_combine_data);
        return t_combine_data;
      }
    } else {
      return null;
    }

  }
  //将组合加入Combine | Add combination to Combine
  public bool AddProductToCombine(TbProduct_Rep_Obj rep_obj, CombineData combine) {
    // Refuses, returning false, when the product is unregistered or already has a group, so a
    // product cannot be moved between groups this way; it must be removed first.
    if (product_to_join_combine.ContainsKey(rep_obj)) {
      if (product_to_join_combine[rep_obj].own_combine != null) {
        return false;
      } else {
        combine.AddProductToCombine(rep_obj, false);
        return true;
      }
    }
    return false;
  }

  public void RemoveProductFromCombine(TbProduct_Rep_Obj rep_obj, CombineData combine) {
    combine.RemoveProductFromCombine(rep_obj);
  }

  public void RemoveProduct(TbProduct_Rep_Obj rep_obj) {
    // Uses the rep-object overload, so this works even when the main object is already null.
    CombineProductData t_combine_data = Object_to_Data(rep_obj);
    if (t_combine_data != null && t_combine_data.own_combine != null) {
      RemoveProductFromCombine(rep_obj, t_combine_data.own_combine);
    }
    // The product is removed from both maps, so it must be registered again before any grouping
    // method will see it.
    product_to_join_combine.Remove(rep_obj);
    if(null != rep_obj.P_MainAssetObject)
      object_to_Rep_obj.Remove(rep_obj.P_MainAssetObject);
  }

  /// <summary>
  /// Resets a group's fields to empty values; it does not touch all_combine_list.
  /// </summary>
  private void init_combine(CombineData combineData) {
    combineData.combine_name = string.Empty;
    combineData.size = Vector3.zero;
    combineData.forward = Vector3.zero;
    combineData.right = Vector3.zero;
    combineData.project_center_position = Vector3.zero;
    combineData.rep_objs = null;
    combineData.combineObject = null;
  }
  /// <summary>
  /// 自动将所有产品带入Combine | Automatically bring all products into the Combine
  /// </summary>
  public CombineData[] AutoCombineWithDistance(List<TbProduct_Rep_Obj> rep_objs,float extend) {
    // t_reps holds the products still free to join a group; unregistered ones are dropped from it
    // at once.
    List<TbProduct_Rep_Obj> t_reps = new List<TbProduct_Rep_Obj>();
    t_reps.AddRange(rep_objs);
    List<CombineData> combines = new List<CombineData>();//所有的组合
    for (int i = 0; i < rep_objs.Count; i++) {
      if (!product_to_join_combine.ContainsKey(rep_objs[i])) {
        t_reps.Remove(rep_objs[i]);
      }
    }

    //基于面积大小的排序 | Sorting based on size
    for (int i = 0; i < rep_objs.Count - 1; i++) {
      for (int j = i + 1; j < rep_objs.Count; j++) {
        if (product_to_join_combine.ContainsKey(rep_objs[i]) && product_to_join_combine.ContainsKey(rep_objs[j])) {
          float t_area_0 = product_to_join_combine[rep_objs[i]].area;
          float t_area_1 = product_to_join_combine[rep_objs[j]].area;
          if (t_area_0 < t_area_1) {
            TbProduct_Rep_Obj t = rep_objs[i];
            rep_objs[i] = rep_objs[j];
            rep_objs[j] = t;
          }
        }
      }
    }

    //开始组合 | Start combination
    List<TbProduct_Rep_Obj> t_onCeilings = new List<TbProduct_Rep_Obj>();
    for (int i = 0; i < rep_objs.Count; i++) {
      if (!product_to_join_combine.ContainsKey(rep_objs[i])) {//避免掉列表时越界
        continue;
      }
      // Products already in a group, whether from an earlier call or absorbed into a group seeded
      // earlier in this loop, do not seed a new one.
      if (product_to_join_combine[rep_objs[i]].own_combine == null) {
        if (null == rep_objs[i].P_MainAssetObject) {
          continue;
        }
        // Ceiling products are set aside and seed groups only after every other product had its
        // chance, so they are more often absorbed than seeding.
        if ("OnCeiling" == rep_objs[i].P_MainAssetObject.tag) {
          t_onCeilings.Add(rep_objs[i]);
        } else {
          t_reps.Remove(rep_objs[i]);
          // The seed leaves t_reps before the search, so it is never tested against its own group.
          CombineData t_combine_data = CombineUtil.Me.NewCombineData();
          t_combine_data.AddProductToCombine(rep_objs[i], false);
          combines.Add(t_combine_data);

          //排序,按照距离等 | Sort, by distance etc
          for (int j = 0; j < t_reps.Count - 1; j++) {
            for (int k = j + 1; k < t_reps.Count; k++) {
              if (product_to_join_combine.ContainsKey(t_reps[k]) && product_to_join_combine.ContainsKey(t_reps[j]) && product_to_join_combine.ContainsKey(rep_objs[i])) {
                float t_dis0 = Vector3.Distance(product_to_join_combine[rep_objs[i]].project_center_position, product_to_join_combine[t_reps[j]].project_center_position);
                float t_dis1 = Vector3.Distance(product_to_join_combine[rep_objs[i]].project_center_position, product_to_join_combine[t_reps[k]].project_center_position);
                if (t_dis0 > t_dis1) {
                  TbProduct_Rep_Obj t = t_reps[j];
                  t_reps[j] = t_reps[k];
                  t_reps[k] = t;
                }
              }
            }
          }
          int t_length = t_reps.Count;
          // Greedy growth: each hit is added and removed from t_reps, and k = -1 restarts the scan
          // at index 0 because the grown group may now reach candidates rejected earlier. Example:
          // t_reps [A, B, C], A misses, B hits; B is added, the list becomes [A, C] and A is
          // tested again. The loop ends after a full pass with no hit.
          for (int k = 0; k < t_length; k++) {
            if (product_to_join_combine.ContainsKey(t_reps[k])) {
              bool t_have = t_combine_data.Intersection(product_to_join_combine[t_reps[k]].project_extern_position, extend);
              if (t_have) {
                t_combine_data.AddProductToCombine(t_reps[k], false);
                t_reps.Remove(t_reps[k]);
                k = -1;
                t_length = t_reps.Count;
              }
            }
          }

        }
      }
    }

    for (int i = 0; i < t_onCeilings.Count; i++) {
      // Skips ceiling products that a group absorbed during the first pass.
      if (product_to_join_combine[t_onCeilings[i]].own_combine == null) {
        t_reps.Remove(t_onCeilings[i]);
        CombineData t_combine_data = CombineUtil.Me.NewCombineData();
        t_combine_data.AddProductToCombine(t_onCeilings[i], false);
        combines.Add(t_combine_data);

        //排序,按照距离等
        for (int j = 0; j < t_reps.Count - 1; j++) {
          for (int k = j + 1; k < t_reps.Count; k++) {
            if (product_to_join_combine.ContainsKey(t_reps[k]) && product_to_join_combine.ContainsKey(t_reps[j]) && product_to_join_combine.ContainsKey(t_onCeilings[i])) {
              float t_dis0 = Vector3.Distance(product_to_join_combine[t_onCeilings[i]].project_center_position, product_to_join_combine[t_reps[j]].project_center_position);
              float t_dis1 = Vector3.Distance(product_to_join_combine[t_onCeilings[i]].project_center_position, product_to_join_combine[t_reps[k]].project_center_position);
              if (t_dis0 > t_dis1) {
                TbProduct_Rep_Obj t = t_reps[j];
                t_reps[j] = t_reps[k];
                t_reps[k] = t;
              }
            }
          }
        }
        int t_length = t_reps.Count;
        for (int k = 0; k < t_length; k++) {
          if (product_to_join_combine.ContainsKey(t_reps[k])) {
            bool t_have = t_combine_data.Intersection(product_to_join_combine[t_reps[k]].project_extern_position, extend);
            if (t_have) {
              t_combine_data.AddProductToCombine(t_reps[k], false);
              t_reps.Remove(t_reps[k]);
              k = -1;
              t_length = t_reps.Count;
            }
          }
        }

      }
    }




    // Only the groups created in this call are returned; earlier ones remain in all_combine_list.
    return combines.ToArray();
  }

  private void ClearCombineCache() {
    for (int i = 0; i < all_combine_list.Count; i++) {
      // Destroys each group's generated object immediately, then drops all registrations, so every
      // product must be registered again afterwards.
      GameObject.DestroyImmediate(all_combine_list[i].combineObject);
    }
    product_to_join_combine.Clear();
    all_combine_list.Clear();
    object_to_Rep_obj.Clear();
  }

  /// <summary>
  /// 清除不属于这个空间的商品 | Clear products that do not belong to this space
  /// </summary>
  private void ClearNotBelongSpace(Dictionary<string, List<TbProduct_Rep_Obj>> space_to_rep_objs_temp) {
    if (null != space_to_rep_objs_temp) {
      String t_sp_name = String.Empty;
      // The loop runs over a copy because removing keys from a Dictionary while enumerating it
      // throws.
      Dictionary<string, List<TbProduct_Rep_Obj>> s_t_to_r_t = new Dictionary<string, List<TbProduct_Rep_Obj>>(space_to_rep_objs_temp);
      // Casts 3 units down from 0.2 above the player root, against the Floor layer only, to find
      // the floor the player stands on.
      Ray t_point_Ray = new Ray(Util.PlayerRoot.transform.position + new Vector3(0, 0.2f, 0), Vector3.down);
      RaycastHit TheHit;
      if (Physics.Raycast(t_point_Ray, out TheHit, 3f, (1 << LayerMask.NameToLayer("Floor")))) {
        switch (TheHit.collider.gameObject.tag) {
          // These four floor tags count as one space under the name 客厅, so their products are
          // treated together.
          case "客厅":
          case "餐厅":
          case "InFloor":
          case "入户花园":
            t_sp_name = "客厅";
            break;
          default:
            t_sp_name = TheHit.collider.gameObject.tag;
            break;
        }
      }
      // Each space key is normalized the same way and removed unless it matches the player's
      // space. If the ray hit no floor, t_sp_name is still String.Empty and that is what keys are
      // compared with.
      foreach (var kv in s_t_to_r_t) {
        String t_temp_name = String.Empty;
        switch (kv.Key) {
          case "客厅":
          case "餐厅":
          case "InFloor":
          case "入户花园":
            t_temp_name = "客厅";
            break;
          default:
            t_temp_name = kv.Key;
            break;
        }
        if (t_temp_name != t_sp_name) {
          space_to_rep_objs_temp.Remove(kv.Key);
        }
      }
    }
  }
  /// <summary>
  /// 自动处理当前结构所有的商品 | Automatically handles all products of the current structure
  /// </summary>
  public void AutoCombineProductsInCurrentChannel() {
    Debug.LogErrorFormat("-----AutoCombineProductsInCurrentChannel-----");
    // Any exception aborts the whole pass and is only logged, leaving whatever was registered and
    // grouped up to that point.
    try {
      //清空数据 | Clear Data
      ClearCombineCache();
      Dictionary<String, List<TbProduct_Rep_Obj>> space_to_rep_objs_temp = new Dictionary<String, List<TbProduct_Rep_Obj>>();
      Dictionary<int, List<TbProduct_Rep_Obj>> all_rep_objs = com.welvilin.SingletonSpawningMonoBehaviour<TbAssetsManager>.Instance.AskToGet_AllChannelProductsDictionary();
      foreach (var kv in all_rep_objs) {
        foreach (var item in kv.Value) {
          if (null != item.P_MainAssetObject) {
            // Registration happens before the floor test, so a product whose ray misses the floor
            // is registered but in no space and is never auto-grouped.
            TSingleton<CombineUtil>.Me.AddProductToInitDataInfo(item);
            Ray t_point_Ray;
            // Wall products cast from 0.1 along their forward axis, other products from 0.1 above
            // their position; both cast 4 units down against the Floor layer.
            if ("OnWall" == item.P_MainAssetObject.tag) {
              t_point_Ray = new Ray(item.P_MainAssetObject.transform.position + item.P_MainAssetObject.transform.forward * 0.1f, Vector3.down);
            } else {
              t_point_Ray = new Ray(item.P_MainAssetObject.transform.position + new Vector3(0, 0.1f, 0), Vector3.down);
            }
            RaycastHit TheHit;
            if (Physics.Raycast(t_point_Ray, out TheHit, 4f, (1 << LayerMask.NameToLayer("Floor")))) {//射线检测物体 | Ray detection object
              // Products are bucketed by the tag of the floor collider beneath them.
              if (!space_to_rep_objs_temp.ContainsKey(TheHit.collider.gameObject.tag)) {
                space_to_rep_objs_temp.Add(TheHit.collider.gameObject.tag, new List<TbProduct_Rep_Obj>());
              }
              space_to_rep_objs_temp[TheHit.collider.gameObject.tag].Add(item);
            }
          }
        }
      }

      //1)先进行空间的判定 | First get space
      ClearNotBelongSpace(space_to_rep_objs_temp);

      // Rebuilds the reverse map from the registrations made above.
      Rep_obj_to_Object();

      foreach (var kv in space_to_rep_objs_temp) {
        //2)再进行部分产品的分类 第一步是按照空间分类 | Then classify some products. The first step is to classify by space
        //2.1) 合体衣柜 | Combination wardrobe
        if (kv.Key == "儿童房" || kv.Key == "主卧" || kv.Key == "次卧" || kv.Key == "次卧2" || kv.Key == "书房") {
          TSingleton<CombineUtil>.Me.AutoCombineWithDistance(kv.Value, 0.05f);
        } else {
          //3)进行标准的combine流程 | Standard combine procedure
          TSingleton<CombineUtil>.Me.AutoCombineWithDistance(kv.Value, 0.2f);
        }
      }
    } catch (Exception ex) {
      Debug.LogErrorFormat("error,throw exception,--------------------------------,ex.message:{0}", ex.Message);
    }

  }
  /// <summary>
  /// Rebuilds object_to_Rep_obj from product_to_join_combine, skipping products whose main object
  /// is null.
  /// </summary>
  private void Rep_obj_to_Object() {
    object_to_Rep_obj.Clear();
    foreach (var item in product_to_join_combine) {
      if (null != item.Key.P_MainAssetObject) {
        object_to_Rep_obj.Add(item.Key.P_MainAssetObject, item.Key);
      }
    }
  }
  /// <summary>
  /// 根据mainObject 从Combine里查找所属Combine | Find the Combine that mainObject belongs to
  /// </summary>
  public CombineData Object_to_Combine(GameObject mainObject) {
    if (all_combine_list.Count == 0)
      return null;
    // Goes main object to rep object to product data to group; a miss at any step returns null.
    if (object_to_Rep_obj.ContainsKey(mainObject) && product_to_join_combine.ContainsKey(object_to_Rep_obj[mainObject])) {
      CombineProductData temp_combineData = product_to_join_combine[object_to_Rep_obj[mainObject]];
      if (temp_combineData.own_combine != null)
        return temp_combineData.own_combine;
    }
    return null;
  }

  /// <summary>
  /// Same two-step lookup as Object_to_Combine but returns the per-product data, whether or not it
  /// is grouped.
  /// </summary>
  public CombineProductData Object_to_Data(GameObject mainObject) {
    if (object_to_Rep_obj.ContainsKey(mainObject) && product_to_join_combine.ContainsKey(object_to_Rep_obj[mainObject])) {
      return product_to_join_combine[object_to_Rep_obj[mainObject]];
    }
    return null;
  }
  public CombineProductData Object_to_Data(TbProduct_Rep_Obj rep_obj) {
    if (product_to_join_combine.ContainsKey(rep_obj)) {
      return product_to_join_combine[rep_obj];
    }
    return null;
  }

  public TbProduct_Rep_Obj Object_to_Rep(GameObject mainObject) {
    if (object_to_Rep_obj.ContainsKey(mainObject)) {
      return object_to_Rep_obj[mainObject];
    }
    return null;
  }
  /// <summary>
  /// 传入主节点 计算碰撞体积 将附近所有节点添加进Combine | Pass in the master node to calculate the collision volume and add all nearby nodes to Combine
  /// </summary>
  public CombineData Join_to_Combine(GameObject mainObject) {
    // Exchange sort of all_combine_list by distance from mainObject to each group's projected
    // center, nearest first, so the search below picks the nearest group that intersects. It
    // reorders the shared list in place.
    for (int i = 0; i < all_combine_list.Count - 1; i++)//距离排序 | distance sorting
    {
      for (int j = i + 1; j < all_combine_list.Count; j++) {
        float t_dis0 = Vector3.Distance(mainObject.transform.position, all_combine_list[i].project_center_position);
        float t_dis1 = Vector3.Distance(mainObject.transform.position, all_combine_list[j].project_center_position);
        if (t_dis0 > t_dis1) {
          CombineData t = all_combine_list[i];
          all_combine_list[i] = all_combine_list[j];
          all_combine_list[j] = t;
        }
      }
    }
    var rep_obj = TSingleton<CombineUtil>.Me.Object_to_Rep(mainObject);
    CombineProductData cpd = rep_obj != null ? TSingleton<CombineUtil>.Me.Object_to_Data(rep_obj) : null;
    // An object that is not registered cannot be grouped, so null is returned.
    if (cpd == null) {
      return null;
    }
    // Recomputes the product's data from the object's current transform before the intersection
    // test; the result flag is not checked.
    bool _ret = cpd.origin_param(mainObject);
    CombineData t_combine_data = null;
    for (int i = 0; i < all_combine_list.Count; i++) {
      // Uses a fixed 0.05 margin, regardless of which space the object stands in.
      bool y = all_combine_list[i].Intersection(cpd.project_extern_position, 0.05f);
      if (y) {
        all_combine_list[i].AddProductToCombine(rep_obj, false);
        t_combine_data = all_combine_list[i];
        break;
      }
    }
    if (t_combine_data == null) {
      // With no intersecting group, this overload returns the product's existing group or creates
      // one holding it.
      t_combine_data = TSingleton<CombineUtil>.Me.NewCombineData(rep_obj);
    }
    if (t_combine_data != null) {
      // Caps the search at 30 dequeues, because nothing marks visited tags and a cycle in the
      // attached links would otherwise repeat forever; a larger attachment tree is cut off after
      // 30 nodes.
      int bfs_step = 0;//防止死循环 | Prevents endless loops
      BaseTag baseTag = mainObject.GetComponent<BaseTag>();
      Queue<BaseTag> queue = new Queue<BaseTag>();
      queue.Enqueue(baseTag);
      while (queue.Count != 0) {
        bfs_step++;
        if (bfs_step > 30)
          break;
        baseTag = queue.Dequeue();
        // The main object was placed above; every other reached object that is registered is
        // refreshed and added to the same group. Example: main attaches A and A attaches B, so the
        // queue visits main, A, B and adds A and B.
        if (baseTag.gameObject != mainObject) {
          rep_obj = TSingleton<CombineUtil>.Me.Object_to_Rep(baseTag.gameObject);
          cpd = rep_obj != null ? TSingleton<CombineUtil>.Me.Object_to_Data(rep_obj) : null;
          if (cpd != null) {
            cpd.origin_param(baseTag.gameObject);
            t_combine_data.AddProductToCombine(rep_obj, false);
          }
        }
        foreach (var item in baseTag.attached) {
          BaseTag tag = item.GetComponent<BaseTag>();
          if (tag != null) {
            queue.Enqueue(tag);
          }
        }
      }
    }
    return t_combine_data;
  }

  /// <summary>
  /// Removes mainObject's product from its group, then walks the attached links the same way
  /// Join_to_Combine does.
  /// </summary>
  public void UnCombine(GameObject mainObject) {
    CombineData t_combine_data = Object_to_Combine(mainObject);
    if (t_combine_data != null) {
      if (object_to_Rep_obj.ContainsKey(mainObject))
        t_combine_data.RemoveProductFromCombine(object_to_Rep_obj[mainObject]);
    }
    // Same 30-dequeue cap as Join_to_Combine, for the same reason.
    int bfs_step = 0;
    BaseTag baseTag = mainObject.GetComponent<BaseTag>();
    Queue<BaseTag> queue = new Queue<BaseTag>();
    queue.Enqueue(baseTag);
    while (queue.Count != 0) {
      bfs_step++;
      if (bfs_step > 30)
        break;
      baseTag = queue.Dequeue();
      if (baseTag.gameObject != mainObject) {
        // Each attached object is looked up in its own group, so attachments sitting in different
        // groups are each removed from their own.
        t_combine_data = Object_to_Combine(baseTag.gameObject);
        if (t_combine_data != null) {
          if (object_to_Rep_obj.ContainsKey(baseTag.gameObject))
            t_combine_data.RemoveProductFromCombine(object_to_Rep_obj[baseTag.gameObject]);
        }
        foreach (var item in baseTag.attached) {
          BaseTag tag = item.GetComponent<BaseTag>();
          if (tag != null) {
            queue.Enqueue(tag);
          }
        }
      } else {
        // The main object was already removed above, so here its attachments are only queued.
        foreach (var item in baseTag.attached) {
          BaseTag tag = item.GetComponent<BaseTag>();
          if (tag != null) {
            queue.Enqueue(tag);
          }
        }
      }
    }

  }
}

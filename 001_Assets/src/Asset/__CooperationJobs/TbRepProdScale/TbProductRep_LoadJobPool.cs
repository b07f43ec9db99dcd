/*
 * Bounded list of product objects that are loading, capped at the count given to the constructor.
 * Callers learn whether a load may start from P_AvailableLoadSlot or from the result of the add
 * method, and remove objects to free slots.
 */
using System.Collections.Generic;
using System.Linq;
using Effuse.Injection;
using UnityEngine;
using Oblavel;
using Object = UnityEngine.Object;


public class TbProductRep_LoadJobPool{

	private readonly List<TbProduct_Rep_Obj> _prodRepObjLoadingPool;
	private readonly int _maxNumber;

	public  TbProductRep_LoadJobPool(int maxNumber)
	{
		_maxNumber = maxNumber;

		_prodRepObjLoadingPool = new List<TbProduct_Rep_Obj>(_maxNumber);
	}

	~TbProductRep_LoadJobPool()
	{
		ProdLoadJob_ClearPool();
	}
	
	public  bool  ProdLoadJob_Add_ToPool(TbProduct_Rep_Obj prodObj)
	{
		// A full pool refuses the object and returns false. There is no duplicate check, so one
		// object added twice takes two slots.
		if(_prodRepObjLoadingPool.Count >=  _maxNumber) 
		{
			return false;
		}

		_prodRepObjLoadingPool.Add(prodObj);

		return true;
	}

	public void ProdLoadJob_Remove_FromPool(TbProduct_Rep_Obj prodObj)
	{
		if(!_prodRepObjLoadingPool.Contains(prodObj))
		{
			return;
		}

		_prodRepObjLoadingPool.Remove(prodObj);

	}

	public  void        ProdLoadJob_ClearPool()
	{
		_prodRepObjLoadingPool.Clear();
	}

	/// <summary>
	/// With a maximum of 4 and 3 objects pooled, this gives 1.
	/// </summary>
	public int P_AvailableLoadSlot { get { return _maxNumber - _prodRepObjLoadingPool.Count; } }
	
}

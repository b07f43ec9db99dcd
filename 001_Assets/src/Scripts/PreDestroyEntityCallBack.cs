// Called with a product just before its object is destroyed.
public delegate void PreDestroyEntityCallBack(TbProduct_Rep_Obj whichProductObj);

/*
 * Tags a transform info node with a channel number. Position, rotation and scale are read from the
 * node on each access, so later changes to the node show through.
 */
using UnityEngine;
using Oblavel;

public class TbTransInfo_InChannel {

	private     TbTransInfoNode _transInfoNode;

	public  TbTransInfo_InChannel(TbTransInfoNode transNode,int channel)
        {
            _transInfoNode = transNode;
            Channel = channel;
        }
    
    public      int     Channel         {    get;    private  set;   }
    
    public      Vector3 Pos             {    get {  return  _transInfoNode.Pos;    }   }
    
    public      Vector3 Rot             {    get {  return  _transInfoNode.Rot;    }   }
    
    public      Vector3 Scale           {    get {  return  _transInfoNode.Scal;   }   }
	
}

/*
 * Starts an automatic walk to a point the player long-presses on screen. TriggerLongTapEvent
 * raycasts to find a floor point, stores it in end_pos and starts a countdown timer. The countdown
 * is cancelled if the right-joystick finger is released, "EntityTouchMe" is touched, or the stick
 * moves. If it runs out, NewQuadForDirection places a marker quad at the target, the joysticks
 * switch into auto mode, and a second timer moves the CharacterController toward end_pos. The walk
 * ends when the player is within 0.1 units horizontally of the target, or when the right-joystick
 * finger should be removed; then UtilGlobalEvent fires event 200.
 */
using UnityEngine;

public class PlayerAutoControl : MonoBehaviour {
	private ETCJoystick etcJoy = null;
	/// <summary>
	/// Ticks left in the countdown. Every reset sets it to 30, and each TimerRefCount call
	/// decrements it, so the auto walk starts on the 31st call, when it first drops below zero.
	/// </summary>
	int refCount = 0;
	//指示方向的四边形
	public GameObject newQuad = null;
	private Vector3 end_pos = Vector3.zero;
	/// <summary>
	/// Cancels a running countdown from outside and resets the counter, so a later long tap starts
	/// from 30. The marker quad is left in place.
	/// </summary>
	public void RemoveTimerRefCount()
	{
		refCount = 30;
		if( TSingletonX<UtilGlobalTimer>.Me != null )
		{
			TSingletonX<UtilGlobalTimer>.Me.RemoveTimer( TimerRefCount );
		}		
	}

	void TimerRefCount()
	{
		//如果引擎自动漫游开始，清理timer中关于自动漫游的逻辑
		if(TSingleton < FingerManager > .Me.ExistFingerID("EntityTouchMe")||!TSingleton<FingerManager>.Me.ExistFingerID("JoystickRight"))
		{
			refCount = 30;
			if( TSingletonX<UtilGlobalTimer>.Me != null )
			{
				TSingletonX<UtilGlobalTimer>.Me.RemoveTimer( TimerRefCount );
			}
			DeleteQuadForDirection();
		}
		//自动漫游逻辑
		refCount --;
		// Counting past zero switches from the countdown to the move timer. The countdown timer
		// removes itself here because PlayerMoveTargetPosition takes over from this point.
		if( refCount < 0 )
		{
			refCount = 30;
			NewQuadForDirection();
			StartAutoPlayerAutoMove();
            
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(TimerRefCount);
            }
		}
		else if( etcJoy.axisX.axisValue != 0 || etcJoy.axisY.axisValue != 0 )
		{
			// Any stick input before the countdown ends cancels it and removes the marker quad, so
			// the player keeps manual control.
			refCount = 30;
			if( TSingletonX<UtilGlobalTimer>.Me != null )
			{
				TSingletonX<UtilGlobalTimer>.Me.RemoveTimer( TimerRefCount );
			}
			DeleteQuadForDirection();
		}
	}
	public void TriggerLongTapEvent(Vector2 screenPosition)
	{
		// Casts up to 10 units against Floor, Ceiling, Wall and Default. The mask ORs one bit per
		// layer.
		Ray ray = Util.MainCamera.ScreenPointToRay ( screenPosition );
		RaycastHit hit;
		if(Physics.Raycast(ray,out hit,10,1<<LayerMask.NameToLayer("Floor")|1<<LayerMask.NameToLayer("Ceiling")
																			|1<<LayerMask.NameToLayer("Wall")
																			|1<<LayerMask.NameToLayer("Default")))
		{
			end_pos = hit.point;
			// A hit on a non-floor layer is moved to the floor by casting 6 units straight down
			// from the hit point. If that second cast misses, end_pos keeps the original hit
			// point.
			if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling")||
			   hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall")||
			   hit.collider.gameObject.layer == LayerMask.NameToLayer("Default"))
			{
				ray.origin = end_pos;
				ray.direction = Vector3.down;
				if(Physics.Raycast(ray,out hit,6,1<<LayerMask.NameToLayer("Floor")))
				{
					end_pos = hit.point;
				}
			}
			//获取摇杆信息
			if (null == etcJoy)
			{
				// The right joystick is looked up only once and cached. TimerRefCount reads its
				// axis values every tick.
				etcJoy = CoreUtility.findGameObjectComponent<ETCJoystick> (EasyTouchControls.Me.gameObject, "JoystickRight");
			}
			//检测引擎状态，判断是否可以进行自动漫游 
			if( TSingletonX<UtilGlobalTimer>.Me != null )
			{
				// Sets the countdown back to 30 and removes any earlier registration of the
				// callback before adding it again at a 0.02 interval.
				refCount = 30;
				TSingletonX<UtilGlobalTimer>.Me.RemoveTimer( TimerRefCount );
				TSingletonX<UtilGlobalTimer>.Me.AddTimer( 0.02f, TimerRefCount );
			}
		}

	}
	void NewQuadForDirection()
	{
		// Reuses a scene object named "NewQuad" if one exists. Otherwise it builds a 0.5-scale
		// quad with an overlay shader and a texture.
		if( null != Util.SceneRoot )
		{
			Vector3 posOffset = Vector3.zero;
		
			newQuad = GameObject.Find( "NewQuad" );
		
			if( null == newQuad )
			{
				newQuad = GameObject.CreatePrimitive( PrimitiveType.Quad );
				newQuad.name = "NewQuad";
				newQuad.transform.localScale = new Vector3( 0.5f, 0.5f, 1.0f );
				
				MeshRenderer meshrender = newQuad.GetComponent<MeshRenderer>();
				if( null != meshrender )
				{
					meshrender.material = new Material(Shader.Find("Oblavel/TbOverlayShade_Transparent"));
					meshrender.material.SetTexture( "_DetailAlbedoMap", Resources.Load( "Texture/gogo" ) as Texture );
				}
			}
			newQuad.transform.position = end_pos ;
			// LookAt toward a point below makes the quad face downward. Its up vector points from
			// the player to the target, so the marker is turned along the walking direction.
			newQuad.transform.LookAt( end_pos + Vector3.down, end_pos - Util.PlayerRoot.transform.position );
		}
	}
	
	void DeleteQuadForDirection()
	{
		if( null != Util.SceneRoot && null != newQuad )
		{
			// After DestroyImmediate, newQuad compares equal to null in Unity. This lets
			// NewQuadForDirection and PlayerMoveTargetPosition detect that the quad is gone.
			DestroyImmediate( newQuad );
		}
	}
	
	//每帧调用此方法，控制用户移动到指定位置
	public void FixUpdatePlayerMoveToTarget()
	{
		// Removing before adding keeps the move timer at a single 0.02-interval registration when
		// the auto walk is restarted.
		if( TSingletonX<UtilGlobalTimer>.Me != null )
		{
			TSingletonX<UtilGlobalTimer>.Me.RemoveTimer( PlayerMoveTargetPosition );
			TSingletonX<UtilGlobalTimer>.Me.AddTimer( 0.02f, PlayerMoveTargetPosition );
		}
	}
	
	void PlayerMoveTargetPosition()
	{
		CharacterController characterControl = Util.PlayerRoot.GetComponent<CharacterController>();
		Vector3 _Dest = end_pos;
		// The offset is projected onto the horizontal plane, so height differences neither tilt
		// the move nor count toward the arrival distance.
		Vector3 direction = Vector3.ProjectOnPlane( _Dest - Util.PlayerRoot.transform.position, Vector3.up );

		// Step length is 0.5 × deltaTime along the unit direction. For example, deltaTime 0.02
		// gives a 0.01-unit step, whatever the remaining distance.
		characterControl.Move( Time.deltaTime * 0.5f * (direction).normalized);//_Speed

		if( null != newQuad )
		{
			// The marker gets the same step and is turned again toward the player-to-marker
			// direction.
			newQuad.transform.Translate( Time.deltaTime * 0.5f * (direction).normalized, Space.World );//_Speed
			newQuad.transform.LookAt( newQuad.transform.position+Vector3.down, newQuad.transform.position - Util.PlayerRoot.transform.position );
		}
		//overmove
		if (TSingleton<FingerManager>.Me.IsShouldRemoveFingerId("JoystickRight") ||
		    Vector3.ProjectOnPlane(_Dest - Util.PlayerRoot.transform.position, Vector3.up).magnitude < 0.1f)
		{
			// Stopping restores both joystick controls, removes the marker, stops this timer and
			// reports arrival through event 200.
			StopAutoPlayerAutoMove();
			DeleteQuadForDirection();
			if (TSingletonX < UtilGlobalTimer>.Me != null)
			{
				TSingletonX < UtilGlobalTimer>.Me.RemoveTimer (PlayerMoveTargetPosition);
			}
			if( TSingletonX<UtilGlobalEvent>.Me != null )
			{
				TSingletonX<UtilGlobalEvent>.Me.TriggerEvent (200, "已经到达了终点");
			}
		}
	}
	//方向操纵杆禁止，左边手柄进入自动漫游状态
	public void StartAutoPlayerAutoMove()
	{
		//禁用右边手柄
		JoystickrightControl JoystickrightControl = gameObject.GetComponent<JoystickrightControl>();
		JoystickrightControl.ForbidJoystick();
		//左边手柄进入自动漫游状态
		JoystickLeftControl JoystickLeftControl = CoreUtility.findGameObjectComponent<JoystickLeftControl> (EasyTouchControls.Me.gameObject, "JoystickLeftControl");
		JoystickLeftControl.StartDoAutoStabilisation();
		// The move timer starts only after both joystick controls have been switched.
		FixUpdatePlayerMoveToTarget();
	}
	//方向操纵杆开放，左边手柄停止自动漫游状态
	public void StopAutoPlayerAutoMove()
	{
		//开启右边手柄
		JoystickrightControl JoystickrightControl = gameObject.GetComponent<JoystickrightControl>();
		JoystickrightControl.RecoveryJoystick();
		//左边手柄停止自动漫游状态
		JoystickLeftControl JoystickLeftControl = CoreUtility.findGameObjectComponent<JoystickLeftControl> (EasyTouchControls.Me.gameObject, "JoystickLeftControl");
		JoystickLeftControl.StopDoAutoStabilisation();
	}
}

/*
 * Plays an intro. A background gradient fades out, then the main camera descends while Lupi drifts
 * down, grows and sways, and then the world rotates until the locomotive reaches 90 degrees.
 * Finally the camera snaps to rest, WorldManager is told the intro ran, and this object is
 * destroyed. Progress lives in three step flags advanced in Update. A scene-state flag stored at
 * the end makes later starts jump straight to the finish.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class ParachuteController : MonoBehaviour
{
	public GameObject _lupi;
	public GameObject _background;
	
    private const string StartedStateKey = "intro_started";
	
    private const float GradientSpeed = 0.01f;
	
	private const float CameraSpeed = 0.375f;
	private const float CameraInitialPositionInY = 2;
	private const float CameraFinalPositionInY = 0;
	
	private const float LupiShakeSpeed = 3;
	private const float LupiInitialScale = 2.5f;
	private const float LupiScaleSpeed = 0.003f;
	private const float LupiShakeAngle = 1;
	private const float LupiInitialX = -2;
	private const float LupiYSpeed = 0.3f;
	
	private const float LupiAngularCoefficient = 2.5f;
	
	private float _loopShakeTime = 0;
	
	private bool _animationStepOneCompleted;
	private bool _animationStepTwoCompleted;
	private bool _animationStepThreeCompleted;
	
	private float _lupiRelativeY = 0.75f;
	
	private float _gradientAlpha = 1;
	

	void Start() 
	{
		// When the intro already ran, the finish runs at once. Because Destroy is deferred, the
		// scale and shake reset below still execute this frame.
		if ((bool)SceneStateUtils.GetSceneState(StartedStateKey, false)) 
		{
			_animationStepOneCompleted = true;
			_animationStepTwoCompleted = true;
			_animationStepThreeCompleted = true;
			AnimationFinished();
		}
		else
		{
			_animationStepOneCompleted = false;
			_animationStepTwoCompleted = false;
			_animationStepThreeCompleted = false;
		}

		_lupi.transform.localScale = Vector3.one * LupiInitialScale;
		
		_loopShakeTime = 0;
	}
	
	void Update()
	{
		if (!_animationStepOneCompleted)
		{
			// Nothing else moves until the gradient is gone. After that, each frame the camera
			// steps down and Lupi follows, and the step ends on the frame the camera would reach
			// its final height.
			if(AnimatingGradient())
			{
				if(AnimatingCamera())
				{
					AnimateLupi();
				}
				else
				{
					_animationStepOneCompleted = true;
				}
			}
		}
		else if (!_animationStepTwoCompleted)
		{
			if(!AnimatingLocomotive())
			{
				_animationStepTwoCompleted = true;
			}
		}
		else if (!_animationStepThreeCompleted)
		{
			AnimationFinished();
		}
	}
	
	bool AnimatingLocomotive()
	{
		CircleController locomotive = WorldManager.FirstLocomotiveCircleController; 
		
		if (locomotive.AngleInDegrees < 90)
		{
			// Steps shrink from 4 degrees at angle 0 to 0.25 near 90; at 45 degrees the step is
			// 2.125.
			float sneakyMovement = Mathf.Lerp(4, 0.25f,  locomotive.AngleInDegrees / 90.0f);
			WorldManager.RotateWorld(sneakyMovement);
			return true;
		}
		else
		{
			return false;
		}
	}
	
	bool AnimatingGradient()
	{
		// Alpha drops 0.01 per frame rather than per second, so the fade lasts about a hundred
		// frames. Turning off the renderer below zero is what ends this step.
		_gradientAlpha -= GradientSpeed;
		
		if (_gradientAlpha < 0)
		{
			_gradientAlpha = 0;
			_background.renderer.enabled = false;
		}
		_background.renderer.material.color = new Color (0.35f, 0.86f, 0.9f, _gradientAlpha);
		
		return !_background.renderer.enabled;
	}
	
	void AnimateLupi()
	{
		if(_lupi.renderer.isVisible){
			_lupi.transform.localScale = new Vector3(_lupi.transform.localScale.x + LupiScaleSpeed, _lupi.transform.localScale.y + LupiScaleSpeed, _lupi.transform.localScale.z);
		}
		_lupiRelativeY -= LupiYSpeed * Time.deltaTime;
		// X follows the camera's descent: each unit below y 2 moves Lupi 2.5 units right of -2, so
		// at camera y 1 Lupi is at x 0.5. Y keeps a shrinking offset from the camera.
		_lupi.transform.position =  new Vector3(LupiInitialX - ((Camera.main.transform.position.y - CameraInitialPositionInY) * LupiAngularCoefficient) , Camera.main.transform.position.y + _lupiRelativeY , _lupi.transform.position.z);
		
		if(_lupi.renderer.isVisible){
			 _loopShakeTime += Time.deltaTime;
			 // Sine sway of up to 25 degrees either way, advancing only while Lupi is visible.
			 float angle = Mathf.Sin(LupiShakeSpeed * _loopShakeTime) * LupiShakeAngle * 25;
			_lupi.transform.localRotation = Quaternion.Euler(0,0,angle);
		}
	}
	
	bool AnimatingCamera() 
	{ 
		// Moves the camera down 0.375 units per second. On the frame it would reach 0 it returns
		// false without moving, and AnimationFinished later snaps it there.
		float cameraY = Camera.main.transform.position.y - Time.deltaTime * CameraSpeed;
		if (cameraY <= CameraFinalPositionInY) 
		{
			cameraY = CameraFinalPositionInY; 
			return false;
		} 
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, cameraY, Camera.main.transform.position.z); 
			return true;	
		}
			
	/// <summary>
	/// Shared by the skip path in Start and the last step in Update.
	/// </summary>
	void AnimationFinished() 
	{
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, CameraFinalPositionInY, Camera.main.transform.position.z); 
		WorldManager.IntroExecuted(); 
		SceneStateUtils.SetSceneState(StartedStateKey, true);
		Destroy(gameObject);
		_animationStepThreeCompleted = true;
	}
}

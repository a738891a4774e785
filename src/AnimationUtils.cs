using UnityEngine;

public static class AnimationUtils
{
	// Called each frame: rocks the object about its z axis, up to angle radians either way, speed
	// radians of the sine per second.
	public static void Shake(GameObject target, float angle, float speed)
	{
		target.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(Time.time * speed) * angle * Mathf.Rad2Deg);
	}
}

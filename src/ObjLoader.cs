/*
 * Shows a spinning loading popup while it instantiates a prefab from Resources, then hands the new
 * object to a callback. The object and callback are static, and Update polls them every frame.
 * Once both are set it activates the object if needed, calls the callback, and clears the object
 * so the callback runs once per load.
 */
using System.Collections;
using UnityEngine;
using IceEngine.Utils;
using System;

public class ObjLoader:BasePopupUI
{
    private static GameObject obj;
    public static Action<GameObject> callback;
	private Transform circle, fan;
	public float circleSpeed,fanSpeed;
	
	void Start()
	{
		circle=transform.Find("Circle");
		fan=transform.Find("Fan");
	}

    public void Load(string path,Action<GameObject> func)
    {
        Show();
        enabled = true;
        callback = func;
        StartCoroutine(_load(path));
    }

	static IEnumerator _load(string path)
	{
        // Instantiate runs on the coroutine's first step, before the yield.
        obj = Instantiate(Resources.Load(path, typeof(GameObject))) as GameObject;
		yield return null;
	}

	void Update()
	{
		circle.Rotate(Vector3.forward*Time.deltaTime*circleSpeed);
		fan.Rotate(Vector3.forward*Time.deltaTime*fanSpeed);
		if(obj!=null&&callback!=null)
		{
			if(!obj.activeSelf)CommonUtil.SetActiveRecursively(obj, true);
			callback(obj);
			obj=null;
		}
	}
}

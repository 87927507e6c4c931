/*
 * Loads image files from disk as EasyAR image targets at run time. Each path is read by a
 * coroutine on MasterManager and decoded on the EasyAR worker thread, while the coroutine polls
 * each frame until decoding ends. The result becomes a GameObject with a CustomVoidARBehaviour,
 * bound to the shared ImageTracker and given a prefab. The created controllers are kept in a
 * static list so UnloadAllTargets can remove them.
 */
using UnityEngine;
using System.Collections;
using easyar;
using System;
using System.Collections.Generic;
using XLua;
[LuaCallCSharp(GenFlag.No)]
public static class DynamicARLoadHelper
{
	static List<CustomVoidARBehaviour> customVoidARBehaviours = new List<CustomVoidARBehaviour>();

	/// <summary>
	/// If not assigned beforehand, this is found in the scene when the first target is created.
	/// </summary>
	public static ImageTrackerFrameFilter ImageTracker;

	public static void AddTargets(List<string> paths, GameObject targetPrefab)
	{
		for (int i = 0; i < paths.Count; i++)
		{
			addTarget(paths[i], targetPrefab);
		}
	}

	/// <summary>
	/// Paths and prefabs are paired by index, so targetPrefabs needs at least as many entries as
	/// paths.
	/// </summary>
	public static void AddTargets(List<string> paths, List<GameObject> targetPrefabs)
	{
		Debug.Log("AddTarget  开始添加识别物");

		for (int i = 0; i < paths.Count; i++)
		{
			addTarget(paths[i], targetPrefabs[i]);
		}
		Debug.Log("AddTarget  完成添加识别物");



	}


    private static void CreateMultipleTargetFromOneImage(Image image, int count, string name ,float scale,GameObject prefab)
	{
        if (ImageTracker == null)
        {
			ImageTracker = MonoBehaviour.FindObjectOfType<ImageTrackerFrameFilter>();
        }
		
		using (var parameters = new ImageTargetParameters())
		{
			parameters.setImage(image);
			parameters.setName(name);
			parameters.setScale(scale);
			// A fresh GUID is made on each call, so loading the same file twice yields two
			// distinct targets.
			parameters.setUid(Guid.NewGuid().ToString());
			parameters.setMeta(string.Empty);
			var imageTarget = ImageTarget.createFromParameters(parameters);
			if (imageTarget.OnSome)
			{
				var target = imageTarget.Value;
                var controller = new GameObject(name).AddComponent<CustomVoidARBehaviour>();
                controller.SourceType = CustomVoidARBehaviour.DataSource.Target;
                controller.TargetSource = target;
                controller.Tracker = ImageTracker;
                controller.TargetPrefab = prefab;
                customVoidARBehaviours.Add(controller);
			}
			else
			{
				throw new System.Exception("invalid parameter");
			}
		}
	}

	/// <summary>
	///     Add target set already downloaded path
	/// </summary>
	/// <param name="path"></param>
	/// <param name="targetPrefab"></param>
	private static void addTarget(string path, GameObject targetPrefab)
	{
		MasterManager.Instance.StartCoroutine(FileUtil.LoadFile(path, PathType.Absolute, (easyar.Buffer buffer) =>
		{
			Debug.Log("AddTarget  开始添加识别物");

			// LoadImageBuffer disposes the buffer it is given, so it receives a clone rather than
			// the one handed to this callback. The file path doubles as the target name, and the
			// scale is 1.
			MasterManager.Instance.StartCoroutine(LoadImageBuffer(buffer.Clone(), path, 1, targetPrefab));

		}));
	}


	public static IEnumerator LoadImageBuffer(easyar.Buffer buffer, string name, float scale, GameObject targetPrefab)
	{
		using (buffer)
		{
			Optional<Image> imageOptional = null;
			var taskFinished = false;
			EasyARController.Instance.Worker.Run(() =>
			{
				imageOptional = ImageHelper.decode(buffer);
				taskFinished = true;
			});
			while (!taskFinished)
			{
				yield return null;
			}
			if (imageOptional.OnNone)
			{
				// Thrown inside the coroutine, so no target is created for this path.
				throw new System.Exception("invalid buffer");
			}
			using (var image = imageOptional.Value)
			{
				CreateMultipleTargetFromOneImage(image, 10, name, 1, targetPrefab);
			}
		}

		Debug.Log("AddTarget  完成添加识别物 --" + name);

	}

    public static void UnloadTarget(CustomVoidARBehaviour target)
    {
        Debug.Log(target.name + "卸载");
        ImageTracker.UnloadTarget(target);
		GameObject.Destroy(target.gameObject);
    }

	public static void UnloadAllTargets()
	{
        for (int i = 0; i < customVoidARBehaviours.Count; i++)
        {
            var mono = customVoidARBehaviours[i];
            // Entries already destroyed elsewhere compare as null in Unity and are skipped.
            if (!mono) continue;
            UnloadTarget(mono);
            GameObject.DestroyImmediate(mono);

        }
        customVoidARBehaviours.Clear();
	}
}

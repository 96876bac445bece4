using System.IO;
using UnityEngine;

/// <summary>
/// The loaded data: the asset "Data_" + postfix (Resources/Data_A.bytes or Data_B.bytes) read
/// through DataBuilder into a fresh Root, with each object's saved record attached. It loads on
/// first use and again on Reload.
/// </summary>
public class DataContainer<T> where T : global::Data.Root, new()
{
	static string postfix = "A";
	static T data;

	public static T Data {
		get {
			if (data == null) Reload();
			return data;
		}
	}

	public static void SetPostfix(string value)
	{
		postfix = value;
	}

	public static string GetPostfix()
	{
		return postfix;
	}

	public static void Reload()
	{
		TextAsset asset = Resources.Load<TextAsset>("Data_" + postfix);
		data = (T)new DataBuilder().Deserialize(new MemoryStream(asset.bytes), new T(), typeof(T));
		data.LoadContext();
	}
}

public class DataContainer
{
	public static global::Data.Root Data {
		get { return DataContainer<global::Data.Root>.Data; }
	}
}

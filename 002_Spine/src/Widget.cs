using UnityEngine;

public interface IWidget
{
	void DoDataExchange();
}

/// <summary>
/// Widgets are not pooled: Create makes one from the prefab named after T less "Handler", and the
/// caller destroys it.
/// </summary>
public static class Widget
{
	public static T Create<T>() where T : Component, IWidget
	{
		string name = typeof(T).Name.Replace("Handler", "");
		GameObject go = Object.Instantiate(Resources.Load<GameObject>(name));
		go.name = name;
		T widget = go.GetComponent<T>();
		widget.DoDataExchange();
		return widget;
	}
}

// The player's commands: `wait S` runs S seconds of frames; `call Type.Method [args]` calls that method
// on the live component of that type (`Type#n` the n-th one; a static method needs none), as a button
// wired in a scene does; `show Type` prints the texts and fill amounts under that component's object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Commands
{
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return "";
		try
		{
			switch (words[0])
			{
				case "wait": PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return "waited " + words[1] + " s";
				case "call": return Call(words[1], words.Skip(2).ToArray());
				case "show": return Show(Live(words[1]));
				default: return "unknown command: " + words[0];
			}
		}
		catch (Exception e) { return "error: " + (e is TargetInvocationException t ? t.InnerException : e); }
	}

	static Type FindType(string name)
	{
		return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
			.FirstOrDefault(t => t.Name == name || t.FullName == name) ?? throw new ArgumentException("no type " + name);
	}

	/// <summary>The live component named `Type` or `Type#n` (n from 0, in the order the objects were made).</summary>
	public static Component Live(string spec)
	{
		string[] parts = spec.Split('#');
		int n = parts.Length > 1 ? int.Parse(parts[1]) : 0;
		Object[] all = Object.FindObjectsOfType(FindType(parts[0]));
		if (n >= all.Length) throw new ArgumentException("no live " + spec + " (" + all.Length + " live)");
		return (Component)all[n];
	}

	static string Call(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		Type type = FindType(typeName.Split('#')[0]);
		MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
			.Where(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
			.OrderBy(m => m.GetParameters().Length).ThenBy(m => m.GetParameters().Take(args.Length).Count(p => !typeof(IConvertible).IsAssignableFrom(Nullable.GetUnderlyingType(p.ParameterType) ?? p.ParameterType))).FirstOrDefault() ?? throw new ArgumentException("no method " + target + " taking " + args.Length + " arguments");
		object instance = method.IsStatic ? null : Live(typeName);
		ParameterInfo[] ps = method.GetParameters();
		object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		object result = method.Invoke(instance, values);
		return method.ReturnType == typeof(void) ? "called " + target : "called " + target + ": " + result;
	}

	static object Convert(string text, Type type)
	{
		if (text == "null") return null;
		if (type.IsEnum) return Enum.Parse(type, text);
		if (type == typeof(string)) return text;
		return System.Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
	}

	/// <summary>The texts (and fill amounts) under a component's object, as the screen shows them.</summary>
	public static string Show(Component c)
	{
		var sb = new StringBuilder(c.GetType().Name + " " + c.name + (c.gameObject.activeInHierarchy ? "" : " (hidden)"));
		Collect(c.transform, "", sb);
		return sb.ToString();
	}

	static void Collect(Transform t, string path, StringBuilder sb)
	{
		foreach (Component part in t.gameObject.GetComponents<Component>())
		{
			PropertyInfo text = part.GetType().GetProperty("text", typeof(string));
			PropertyInfo fill = part.GetType().GetProperty("fillAmount", typeof(float));
			if (text != null && !string.IsNullOrEmpty((string)text.GetValue(part))) sb.Append("\n  " + path + t.name + ": " + text.GetValue(part));
			if (fill != null) sb.Append("\n  " + path + t.name + ": fill " + ((float)fill.GetValue(part)).ToString("0.###", CultureInfo.InvariantCulture));
		}
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Collect(child, path + t.name + "/", sb);
	}
}

// The player, Unity's part of the game (boot, frames, input): it starts MainEntrace as the boot scene would, then runs typed commands.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Legend.Game;
using UnityEngine;

public static class Player
{
    public static void Main()
    {
        new GameObject("MainEntrace").AddComponent<MainEntrace>();
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool ended = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            ended = true;
        }) { IsBackground = true }.Start();
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        float waitUntil = 0;
        while (true)
        {
            // Frames here are paced by a 20 ms sleep plus the work of each loop, not by a display
            // or target frame rate as in Unity's player. Typed commands run between frames, at
            // most one per frame.
            Thread.Sleep(20);
            Frame((float)clock.Elapsed.TotalSeconds - Time.time);
            bool end = ended;
            if (Time.time < waitUntil) continue;
            if (!lines.TryDequeue(out string command))
            {
                if (end) return;
                continue;
            }
            if (command.Trim() == "quit") return;
            if (command.StartsWith("wait ")) waitUntil = Time.time + float.Parse(command.Substring(5));
            else Safe(() => Command(command.Trim()));
        }
    }

    public static void Frame(float deltaTime) { MonoBehaviour.RunFrame(deltaTime); }

    // An exception in a frame is logged, as Unity does, and frames go on.
    public static void Safe(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogError(((e as TargetInvocationException)?.InnerException ?? e).ToString());
        }
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ', 3);
        switch (words[0])
        {
            case "open":
                Type layer = typeof(UI).Assembly.GetType("Legend.Game." + words[1]);
                if (layer == null) Console.WriteLine("no layer " + words[1]);
                else typeof(UI).GetMethod("EnterUI").MakeGenericMethod(layer).Invoke(null, new object[] { GameEnum.GameHall });
                break;
            case "click":
                GameObject go = FindNode(words[1]);
                go?.GetComponent<UIEventListener>()?.onClick?.Invoke(go);
                break;
            case "type":
                UIInput input = FindNode(words[1])?.GetComponent<UIInput>();
                if (input != null) input.value = words.Length > 2 ? words[2] : "";
                break;
            case "show":
                if (UI.mOpenList.Count == 0) Console.WriteLine("no open layer");
                foreach (UILayer open in UI.mOpenList) Show(open.transform, "");
                break;
        }
    }

    // The active node of that name, or path under its layer, in the newest open layer that holds one.
    static GameObject FindNode(string node)
    {
        for (int i = UI.mOpenList.Count - 1; i >= 0; i--)
        {
            Transform found = Find(UI.mOpenList[i].transform, node, "");
            if (found != null) return found.gameObject;
        }
        Console.WriteLine("no active node " + node);
        return null;
    }

    static Transform Find(Transform tf, string node, string path)
    {
        foreach (Transform child in tf.mChildren)
        {
            if (!child.gameObject.activeSelf) continue;
            if (child.name == node || path + child.name == node) return child;
            Transform found = Find(child, node, path + child.name + "/");
            if (found != null) return found;
        }
        return null;
    }

    static void Show(Transform tf, string indent)
    {
        UILabel label = tf.GetComponent<UILabel>();
        UIInput input = tf.GetComponent<UIInput>();
        UISprite sprite = tf.GetComponent<UISprite>();
        Console.WriteLine(indent + tf.name + (label != null ? " \"" + label.text + "\"" : "") + (input != null ? " [" + input.value + "]" : "") + (sprite != null ? " <" + sprite.spriteName + ">" : ""));
        foreach (Transform child in tf.mChildren)
        {
            if (child.gameObject.activeSelf) Show(child, indent + "  ");
        }
    }
}

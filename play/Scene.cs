/*
 * The start: does the part that Unity's scene holds, and no more. A GameObject "Main Camera"
 * carries the components, each texture and skin that they draw gets a blank placeholder, and the
 * stand-in's loop (stubs/UnityEngine/Engine.cs) runs them. Tests build the scene through Build.
 */
using System;
using UnityEngine;

public static class Scene
{
    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<WaitTouch>().skin = new GUISkin();
        Menu menu = camera.AddComponent<Menu>();
        menu.enabled = false; // a menu waits until ShowMenu
        menu.skin = new GUISkin();
        camera.AddComponent<BitmapLayer>().bg = Blank("bg");
        TextBox tb = camera.AddComponent<TextBox>();
        tb.box = Blank("box");
        tb.namebox = Blank("namebox");
        tb.ffTexture = Blank("ffTexture");
        tb.walletTexture = Blank("walletTexture");
        tb.skin = new GUISkin();
        camera.AddComponent<FadeOut>();
        SNSMenu sm = camera.AddComponent<SNSMenu>();
        sm.twitter = Blank("twitter");
        sm.facebook = Blank("facebook");
        sm.web = Blank("web");
        sm.mySkin = new GUISkin();
        camera.AddComponent<Main>();
    }

    static Texture2D Blank(string name)
    {
        return new Texture2D(64, 64) { name = name };
    }

    static void Main()
    {
        Build();
        Engine.Play(Console.In, Console.Out);
    }
}

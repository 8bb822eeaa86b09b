using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The Bluetooth transport (the link stand-in is in stubs/Bluetooth) and the result screen the
    /// end of a Bluetooth game shows.
    /// </summary>
    static partial void BuildBluetooth()
    {
        GameObject bluetooth = new GameObject("Bluetooth");
        bluetooth.AddComponent<BluetoothComponent>();
        bluetooth.AddComponent<BluetoothAssigner>();

        GameObject resultObject = new GameObject("UIGameResult");
        UIGameResult result = resultObject.AddComponent<UIGameResult>();
        result.ThisUIObject = Child(resultObject, "ResultUI");
        foreach (FieldInfo field in typeof(UIGameResult).GetFields())
        {
            if (field.FieldType == typeof(Text))
                field.SetValue(result, Child(result.ThisUIObject, field.Name == "GameResult" ? "Result" : field.Name).AddComponent<Text>());
            else if (field.FieldType == typeof(Image))
                field.SetValue(result, Child(result.ThisUIObject, field.Name).AddComponent<Image>());
        }
        result.results = new[] { Sprite.Create(null, new Rect(0, 0, 0, 0), Vector2.zero), Sprite.Create(null, new Rect(0, 0, 0, 0), Vector2.zero) };
        result.results[0].name = "you won";
        result.results[1].name = "you lose";
    }
}

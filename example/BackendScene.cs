using UnityEngine;

public static partial class Scene
{
    static partial void BuildBackend()
    {
        GameObject afApi = new GameObject("AfApi");
        afApi.AddComponent<AfApi>();
        afApi.AddComponent<AfApiAssigner>();
    }
}

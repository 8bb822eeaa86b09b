namespace ru.evrevex.http
{
    /// <summary>
    /// Reply of VK users.get: the requested profiles.
    /// </summary>
    public class VKResponse
    {
        public VKDataModel[] response { get; set; }
    }
}

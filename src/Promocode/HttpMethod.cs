namespace Cynora.Promocode
{
    /// <summary>
    /// How HttpRequest sends: GET with the parameters in the url, POST with them as form fields.
    /// </summary>
    public enum HttpMethod
    {
        GET,
        POST
    }
}

using System.Net;
using SolmeTix.Cookies.Core;

// Usage: dotnet run --project example -- <address> "<Set-Cookie header>"
var uri = new Uri(args[0]);
var service = new CookiesService();

service.SetCookiesForUrl(uri, args[1]);

Console.WriteLine(service.ExtractCookieHeaderForUri(uri));

foreach (var name in service.ExtractCookiesForUri(uri).Keys)
{
    Console.WriteLine($"{name}: {service.GetCookieValueForUrl(uri, name)} (has value: {service.HasCookieValueForUrl(uri, name)})");
}

// The caller's own service: the library only reads and fills the container it hands in.
internal sealed class CookiesService : ICookiesService
{
    private readonly CookieContainer container = new();

    public CookieContainer GetCookiesForUrl(Uri url) => container;

    public void SetCookie(Cookie cookie) => container.Add(cookie);

    public void DeleteCookie(Cookie cookie) => container.GetAllCookies()[cookie.Name]?.Expired = true;

    public void RemoveExpiredCookies() { } // the container itself leaves expired cookies out of every read

    public void ClearCookies()
    {
        foreach (Cookie cookie in container.GetAllCookies()) cookie.Expired = true;
    }
}

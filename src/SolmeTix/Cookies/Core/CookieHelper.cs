/*
 * Extension methods that move cookies between collections, containers, header strings and an
 * ICookiesService, and read them back per URL. Writes push each cookie into the service one at a
 * time through SetCookie. Reads take the service's container and filter it by the URI.
 */
using System.Net;

namespace SolmeTix.Cookies.Core;

public static class CookieHelper
{
    public static void SetCookiesForUrl(this ICookiesService service, CookieCollection collection)
    {
        for (var i = 0; i < collection.Count; i++)
        {
            service.SetCookie(collection[i]);
        }
    }
    
    public static void SetCookiesForUrl(this ICookiesService service, Uri uri, CookieContainer container)
    {
        var serverCookies = container.GetCookies(uri);

        for (var i = 0; i < serverCookies.Count; i++)
        {
            service.SetCookie(serverCookies[i]);
        }
    }
    
    /// <summary>
    /// CookieContainer.SetCookies reads the header in Set-Cookie form and throws CookieException on
    /// bad input before any cookie reaches the service.
    /// </summary>
    public static void SetCookiesForUrl(this ICookiesService service, Uri uri, string cookieHeader)
    {
        var container = new CookieContainer();
        
        container.SetCookies(uri, cookieHeader);
        
        var serverCookies = container.GetCookies(uri);

        for (var i = 0; i < serverCookies.Count; i++)
        {
            service.SetCookie(serverCookies[i]);
        }
    }

    public static CookieCollection ParseCookieHeader(string cookieHeader)
    {
        // The fixed loopback URI only gives the parsed cookies a domain so their names and values
        // can be read.
        var uri = new Uri("http://127.0.0.1/");
        
        var container = new CookieContainer();
        
        container.SetCookies(uri, cookieHeader);
        
        return container.GetCookies(uri);
    }
    
    public static bool HasCookieValueForUrl(this ICookiesService service, Uri uri, string name)
    {
        return !service.GetCookieValueForUrl(uri, name).IsNullOrWhiteSpace();
    }
    
    public static string? GetCookieValueForUrl(this ICookiesService service, Uri uri, string name)
    {
        // The name indexer yields null for an unknown cookie, so a missing cookie returns null
        // instead of throwing.
        return service.GetCookiesForUrl(uri).GetCookies(uri)[name]?.Value;
    }
    
    public static CookieCollection GetCookiesForUrl(this ICookiesService service, Uri uri)
    {
        return service.GetCookiesForUrl(uri).GetCookies(uri);
    }

    public static string ExtractCookieHeaderForUri(this ICookiesService service, Uri uri)
    {
        return service.GetCookiesForUrl(uri).GetCookieHeader(uri);
    }
    
    public static Dictionary<string, string> ExtractCookiesForUri(this ICookiesService service, Uri uri)
    {
        // Round-tripping through the request header keeps only names and values and drops expiry,
        // path and domain.
        return service.GetCookiesForUrl(uri).GetCookieHeader(uri).ExtractCookies();
    }
    
    public static Dictionary<string, string> ExtractCookies(this string? cookieHeader)
    {
        if (cookieHeader.IsNullOrEmpty())
        {
            return [];
        }

        var cookies = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // TrimEnd makes "a=1;" one pair, but "a=1;;b=2" still adds an entry with an empty key.
        var cookiePairs = cookieHeader!.TrimEnd(';').Split(';');

        foreach (var cookiePair in cookiePairs)
        {
            // Splitting into at most two parts keeps any '=' inside the value, so "a=b=c" maps
            // "a" to "b=c".
            var pairArray = cookiePair.Split('=', 2);
            
            var key = pairArray[0].Trim();
            // A segment without '=' maps to an empty string, and values are not trimmed.
            var value = pairArray.Length == 1 ? string.Empty : pairArray[1];

            // Keys compare case-insensitively and later duplicates win, so "A=1; a=2" leaves one
            // entry with value "2".
            cookies[key] = value;
        }
        
        return cookies;
    }
}

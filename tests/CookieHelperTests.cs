/*
 * Checks the cookie helpers through a fake service that returns one CookieContainer for every
 * address, so any filtering by address comes from the helpers or from the container's own domain
 * matching. Each test builds a fresh service, fills it through a helper, then reads back through
 * the container or the helpers. The expected strings fix header parsing, lookup by name and
 * duplicate handling.
 */
using System.Net;
using SolmeTix.Cookies.Core;

namespace Tests;

public class CookieHelperTests
{
    private static readonly Uri Shop = new("https://shop.example.com/");

    private static readonly Uri Other = new("https://other.example.com/");

    /// <summary>
    /// Its delete, expiry and clear members throw, so a passing test shows that the helpers it
    /// calls never reach them.
    /// </summary>
    private sealed class CookiesService : ICookiesService
    {
        public CookieContainer Container { get; } = new();

        public CookieContainer GetCookiesForUrl(Uri url) => Container;

        public void SetCookie(Cookie cookie) => Container.Add(cookie);

        public void DeleteCookie(Cookie cookie) => throw new NotSupportedException();

        public void RemoveExpiredCookies() => throw new NotSupportedException();

        public void ClearCookies() => throw new NotSupportedException();
    }

    [Fact]
    public void SetCookiesForUrl_FromCollection_StoresEachCookie()
    {
        var service = new CookiesService();

        service.SetCookiesForUrl(new CookieCollection { new Cookie("a", "1", "/", Shop.Host), new Cookie("b", "2", "/", Shop.Host) });

        Assert.Equal("a=1; b=2", service.Container.GetCookieHeader(Shop));
    }

    [Fact]
    public void SetCookiesForUrl_FromContainer_StoresOnlyThatAddressCookies()
    {
        var service = new CookiesService();
        var container = new CookieContainer();
        container.Add(new Cookie("a", "1", "/", Shop.Host));
        container.Add(new Cookie("b", "2", "/", Other.Host));

        service.SetCookiesForUrl(Shop, container);

        // A count of one shows that the other host's cookie was never copied in, not merely left
        // out by the header lookup on the next line.
        Assert.Equal(1, service.Container.Count);
        Assert.Equal("a=1", service.Container.GetCookieHeader(Shop));
    }

    [Fact]
    public void SetCookiesForUrl_FromHeader_StoresEveryCookieOfTheHeader()
    {
        var service = new CookiesService();

        // A comma separates cookies and a semicolon starts attributes, so Path belongs to session
        // and lang is a second cookie.
        service.SetCookiesForUrl(Shop, "session=abc; Path=/, lang=en");

        Assert.Equal("session=abc; lang=en", service.Container.GetCookieHeader(Shop));
    }

    [Fact]
    public void ParseCookieHeader_ParsesCookies_AndRefusesAnotherDomain()
    {
        // Only the first '=' splits the name from the value, so b keeps x=y as its value.
        Assert.Equal(["a=1", "b=x=y"], CookieHelper.ParseCookieHeader("a=1, b=x=y").Select(cookie => cookie.ToString()));

        // Parsing is expected to throw when the header carries a Domain attribute naming
        // other.example.com.
        Assert.Throws<CookieException>(() => CookieHelper.ParseCookieHeader("a=1; Domain=other.example.com"));
    }

    [Fact]
    public void GetAndHasCookieValueForUrl_AnswerForPresentAbsentAndEmptyValues()
    {
        var service = new CookiesService();
        service.SetCookiesForUrl(Shop, "session=abc, empty=");

        Assert.Equal("abc", service.GetCookieValueForUrl(Shop, "session"));
        Assert.True(service.HasCookieValueForUrl(Shop, "session"));
        Assert.Null(service.GetCookieValueForUrl(Shop, "absent"));
        Assert.False(service.HasCookieValueForUrl(Shop, "absent"));
        // A cookie that exists with an empty value counts as having no value.
        Assert.False(service.HasCookieValueForUrl(Shop, "empty"));
    }

    [Fact]
    public void GetCookiesForUrl_AndExtractCookieHeaderForUri_GiveOnlyThatAddressCookies()
    {
        var service = new CookiesService();
        service.SetCookiesForUrl(Shop, "a=1");
        service.SetCookiesForUrl(Other, "b=2");

        // The fake hands back every stored cookie, yet only the shop cookie comes back for the
        // shop address.
        Assert.Equal("a", Assert.Single(CookieHelper.GetCookiesForUrl(service, Shop)).Name);
        Assert.Equal("a=1", service.ExtractCookieHeaderForUri(Shop));
    }

    [Fact]
    public void ExtractCookiesForUri_MapsNamesToValues()
    {
        var service = new CookiesService();
        service.SetCookiesForUrl(Shop, "a=1, b=x=y");

        var cookies = service.ExtractCookiesForUri(Shop);

        Assert.Equal(2, cookies.Count);
        Assert.Equal("1", cookies["a"]);
        Assert.Equal("x=y", cookies["b"]);
    }

    [Fact]
    public void ExtractCookies_FollowsItsRules()
    {
        // The input mixes a flag without '=', two names that differ only by case and a trailing
        // semicolon. A count of three shows that A and a merge into one entry with the later
        // value, and the flag maps to an empty string.
        var cookies = "t=a=b; flag; A=1; a=2;".ExtractCookies();

        Assert.Equal(3, cookies.Count);
        Assert.Equal("a=b", cookies["t"]);
        Assert.Equal("", cookies["flag"]);
        Assert.Equal("2", cookies["A"]);
        Assert.Empty(((string?)null).ExtractCookies());
        Assert.Empty("".ExtractCookies());
    }

    [Fact]
    public void OlderExtractCookies_FollowsTheSameRules()
    {
        // This reaches the CookieHelper in a separate Cookies.Core namespace by its qualified
        // name. The case pair is swapped here, and the later value still wins.
        var cookies = Cookies.Core.CookieHelper.ExtractCookies("t=a=b; flag; a=1; A=2;");

        Assert.Equal(3, cookies.Count);
        Assert.Equal("a=b", cookies["t"]);
        Assert.Equal("", cookies["flag"]);
        Assert.Equal("2", cookies["a"]);
        Assert.Empty(Cookies.Core.CookieHelper.ExtractCookies(""));
    }
}

/*
 * A cookie store contract: read per URL as a CookieContainer, add, delete, expire or clear.
 */
using System.Net;

namespace SolmeTix.Cookies.Core;

public interface ICookiesService
{
    CookieContainer GetCookiesForUrl(Uri url);
    
    void SetCookie(Cookie cookie);
    
    void DeleteCookie(Cookie cookie);

    void RemoveExpiredCookies();

    void ClearCookies();
}

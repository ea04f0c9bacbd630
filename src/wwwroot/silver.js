// Browser helpers called by SilverJsHandler through IJSRuntime.
function setCookie(name, value, sharedDomain) {
    let cookie = encodeURIComponent(name) + "=" + encodeURIComponent(value) + "; path=/; SameSite=Lax";
    const domain = sharedDomain ? sharedCookieDomain(location.hostname) : null;
    if (domain) cookie += "; domain=" + domain;
    // Sign-in tokens end with the browser; the rest ("Stay logged in", its login, the theme) is kept for a year.
    if (!name.endsWith("Token")) cookie += "; max-age=31536000";
    document.cookie = cookie;
}

// The parent domain shared with sibling hosts: the host less its first label (none for an IP or a single name).
function sharedCookieDomain(host) {
    const parts = host.split(".");
    if (parts.length < 2 || /^[0-9.]+$/.test(host) || host.includes(":")) return null;
    return parts.length == 2 ? host : parts.slice(1).join(".");
}

function getCookie(name) {
    const key = encodeURIComponent(name) + "=";
    for (const part of document.cookie.split("; ")) {
        if (part.startsWith(key)) return decodeURIComponent(part.substring(key.length));
    }
    return null;
}

function deleteCookie(name) {
    document.cookie = encodeURIComponent(name) + "=; path=/; expires=Thu, 01 Jan 1970 00:00:00 GMT";
}

function downloadFromByteArray(options) {
    const bytes = typeof options.content === "string" ? Uint8Array.from(atob(options.content), c => c.charCodeAt(0)) : options.content;
    const url = URL.createObjectURL(new Blob([bytes]));
    const link = document.createElement("a");
    link.href = url;
    link.download = options.fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
    URL.revokeObjectURL(url);
    return true;
}

function navigateTo(url, target) {
    window.open(url, target || "_self");
}

function replaceURL(newUrl, pushToHistory) {
    if (pushToHistory) history.pushState(null, "", newUrl);
    else history.replaceState(history.state, "", newUrl);
}

function isDarkMode() {
    return window.matchMedia("(prefers-color-scheme: dark)").matches;
}

function isSmallScreen() {
    return window.innerWidth < 768;
}

function getLocation() {
    return new Promise(resolve => navigator.geolocation
        ? navigator.geolocation.getCurrentPosition(p => resolve({ latitude: p.coords.latitude, longitude: p.coords.longitude }), () => resolve(null))
        : resolve(null));
}

function focusElement(id) {
    document.getElementById(id)?.focus();
}

async function copyToClipboard(value) {
    await navigator.clipboard.writeText(value);
    return true;
}

function scrollIntoView(id) {
    document.getElementById(id)?.scrollIntoView();
}

function getScrollTop(id) {
    return document.getElementById(id)?.scrollTop ?? 0;
}

function setScrollTop(id, value) {
    const element = document.getElementById(id);
    if (element) element.scrollTop = value;
}

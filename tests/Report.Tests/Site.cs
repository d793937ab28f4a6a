using System;

/// <summary>Report's part of the site helper (tests/Shared/Site.cs): the admin session's pages and downloads.</summary>
public static partial class Site
{
    /// <summary>The page text, or "redirect:" and its target; a POST when form is given.</summary>
    public static string Send(string path, string form = null) { return Send(path, form, Admin); }

    /// <summary>The answer's bytes (a download or a file under /modules/).</summary>
    public static byte[] Bytes(string path, string form = null) { Send(path, form, Admin); return LastBytes; }

    public static string Enc(string s) { return Uri.EscapeDataString(s); }
}

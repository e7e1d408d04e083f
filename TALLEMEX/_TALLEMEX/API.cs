/*
 * Keys of the outside services the app calls. HUB_API_KEY is the Basic credential of the push
 * relay; it is no part of the code: it comes from the app's settings ("HUB_API_KEY"), else from
 * the environment (TALLEMEX_HUB_API_KEY), else it is empty.
 */
using System;

namespace _TALLEMEX
{
    public static class API
    {
        public static string HUB_API_KEY =>
            new Constants().GetValueOrDefault("HUB_API_KEY", Environment.GetEnvironmentVariable("TALLEMEX_HUB_API_KEY") ?? string.Empty);
    }
}

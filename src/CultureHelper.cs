using System.Globalization;
using System.Resources;

namespace SailPlayPlugin.App.Helpers
{
    /// <summary>
    /// Локализованные строки плагина
    /// </summary>
    public static class CultureHelper
    {
        private static readonly ResourceManager Strings = new("SailPlayPlugin.Resources.Strings", typeof(CultureHelper).Assembly);

        /// <summary>
        /// Возвращает строку ресурса для текущей культуры интерфейса
        /// </summary>
        public static string GetCultureString(string key) => Strings.GetString(key, CultureInfo.CurrentUICulture);
    }
}

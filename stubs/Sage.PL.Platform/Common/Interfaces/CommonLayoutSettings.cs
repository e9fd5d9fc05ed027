// Stand-in for the host platform's user layout settings (Sage.PL.Common.Interfaces): settings are
// kept in memory.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.Users.Interfaces.Services;

namespace Sage.PL.Common.Interfaces.Entities
{
    /// <summary>
    /// One stored user setting.
    /// </summary>
    public class CommonUserSetting
    {
        public string App { get; set; }
        public bool Irremovable { get; set; }
        public bool LastUsed { get; set; }
        public string SettingKey { get; set; }
        public string SettingName { get; set; }
        public int UserId { get; set; }
        public string Value { get; set; }
    }
}

namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// Reads and saves the users' layout settings.
    /// </summary>
    public interface ICommonLayoutSettingsService
    {
        CommonUserSetting ReadLayoutSetting(string app, string settingKey, string settingName, int userId);

        /// <summary>
        /// The setting under the key; with <paramref name="currentUser"/> the signed-in user's one.
        /// </summary>
        CommonUserSetting ReadLayoutSetting(string app, string settingKey, bool currentUser);

        void SaveLayoutSetting(CommonUserSetting setting);

        void RemoveLayoutSetting(CommonUserSetting setting);
    }

    /// <summary>
    /// Keeps the settings it is given, one per application, key, name and user.
    /// </summary>
    public class CommonLayoutSettingsService : ICommonLayoutSettingsService
    {
        private readonly List<CommonUserSetting> settings = new List<CommonUserSetting>();

        private readonly ILoginService loginService;

        public CommonLayoutSettingsService(ILoginService loginService = null)
        {
            this.loginService = loginService;
        }

        public CommonUserSetting ReadLayoutSetting(string app, string settingKey, bool currentUser)
        {
            lock (this.settings)
            {
                return this.settings.FirstOrDefault(s => s.App == app && s.SettingKey == settingKey && (!currentUser || s.UserId == this.loginService?.CurrentUser?.Id));
            }
        }

        public void RemoveLayoutSetting(CommonUserSetting setting)
        {
            lock (this.settings)
            {
                this.settings.Remove(setting);
            }
        }

        public CommonUserSetting ReadLayoutSetting(string app, string settingKey, string settingName, int userId)
        {
            lock (this.settings)
            {
                return this.settings.FirstOrDefault(s => s.App == app && s.SettingKey == settingKey && s.SettingName == settingName && s.UserId == userId);
            }
        }

        public void SaveLayoutSetting(CommonUserSetting setting)
        {
            lock (this.settings)
            {
                this.settings.RemoveAll(s => s.App == setting.App && s.SettingKey == setting.SettingKey && s.SettingName == setting.SettingName && s.UserId == setting.UserId);
                this.settings.Add(setting);
            }
        }
    }
}

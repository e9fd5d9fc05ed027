// Stand-in for the host platform's services that a card index view takes (Sage.PL.App.Interfaces,
// Sage.PL.Common.Interfaces): settings, identifiers, instance numbers and update notifications.
using System;
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces
{
    /// <summary>
    /// Numbers the open instances of a window.
    /// </summary>
    public interface IInstancesRegistry
    {
        int Increment();

        void Decrement(int instanceNumber);
    }

    /// <summary>
    /// The host application's data.
    /// </summary>
    public interface IApplicationInfo
    {
        /// <summary>
        /// The product's name with its line, the caption of the host's messages.
        /// </summary>
        string ProductNameWithLine { get; }

        string ProductNameWithLineAndCompany { get; }

        string ProductVersion { get; }

        string ProductNameWithLineAndCompanyAndVersion { get; }

        Sage.PL.Common.Interfaces.KindOfProductLine ProductLine { get; }
    }

    /// <summary>
    /// The data the host application is started with.
    /// </summary>
    public class ApplicationInfo : IApplicationInfo
    {
        public string ProductNameWithLine { get; set; }

        public string ProductNameWithLineAndCompany { get; set; }

        public string ProductVersion { get; set; }

        public string ProductNameWithLineAndCompanyAndVersion { get; set; }

        public Sage.PL.Common.Interfaces.KindOfProductLine ProductLine { get; set; }
    }

    /// <summary>
    /// The state of the host application.
    /// </summary>
    public interface IAppStateManager
    {
    }

    public class AppStateManager : IAppStateManager
    {
    }

    /// <summary>
    /// A frame that the host asks before it closes.
    /// </summary>
    public interface IClosingFrame
    {
        void ClosingFrame();
    }
}

namespace Sage.PL.App.Interfaces.Lists
{
    public interface ICardLastViewedRepository
    {
    }
}

namespace Sage.PL.Common.Interfaces
{
    public interface ISettingsService
    {
    }

    public interface ICardIndexIdentifiersRepository
    {
    }

    /// <summary>
    /// Filter of a grid column by its search text.
    /// </summary>
    public interface ISearchColumnFilter
    {
    }
}

namespace Sage.PL.Common.Interfaces.UserSettings
{
    public interface IUserSettingsService
    {
    }

    public class UserSettingsService : IUserSettingsService
    {
    }
}

namespace Sage.PL.App.Interfaces.BasUpdate
{
    /// <summary>
    /// Data of the host's notification that the data under a tag changed.
    /// </summary>
    public class BasUpdateInfoEx
    {
        public BasUpdateInfoEx(string tag)
        {
            this.Tag = tag;
        }

        public string Tag { get; }
    }

    public interface IBasUpdateSubscription
    {
        void Subscribe(Action<BasUpdateInfoEx> action, string tag);
    }

    /// <summary>
    /// Calls back the subscribers of a tag when the host notifies it.
    /// </summary>
    public class BasUpdateSubscription : IBasUpdateSubscription
    {
        private readonly List<(Action<BasUpdateInfoEx> Action, string Tag)> subscriptions = new List<(Action<BasUpdateInfoEx>, string)>();

        public void Subscribe(Action<BasUpdateInfoEx> action, string tag) => this.subscriptions.Add((action, tag));

        public void Notify(string tag) => this.subscriptions.FindAll(s => s.Tag == tag).ForEach(s => s.Action(new BasUpdateInfoEx(tag)));
    }
}

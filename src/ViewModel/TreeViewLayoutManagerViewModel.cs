/*
 * A layout manager view model that writes the UseRowIndent setting into a grid layout XML before
 * saving it through the base class. It finds the property element named View, then adds or updates
 * a child property named UseRowIndent. The edited document is then passed on as the new layout
 * string.
 */
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserSettings;
using System;
using System.Xml.Linq;
using System.Linq;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class TreeViewLayoutManagerViewModel : LayoutManagerViewModel
    {
        public bool UseRowIndent { get; set; }

        public TreeViewLayoutManagerViewModel(ICommonLayoutSettingsService layoutSettingsService, 
            IShowMessage showMessageService, 
            IShellNavigator shellNavigator, 
            IEventAggregator eventAggregator,
            ICardIndexFeaturesSwitch featuresSwitch,
            IUserSettingsService userSettingsService,
            IApplicationInfo applicationInfo) : base(layoutSettingsService, showMessageService, shellNavigator, eventAggregator, featuresSwitch, userSettingsService, applicationInfo)
        {
        }

        public override void AddGridLayout(string gridLayoutName, string gridLayout)
        {
            var gridLayoutDocument = XDocument.Parse(gridLayout);
            // Searches the whole document and takes the first View element found.
            var viewElements = gridLayoutDocument.Descendants("property").FirstOrDefault(e => e.Attribute("name")?.Value == "View");
            // Searches only direct children of View; the layout must contain a View element, or
            // this call fails on null.
            var useRowIndentElement = viewElements.Elements("property").FirstOrDefault(e => e.Attribute("name")?.Value == "UseRowIndent");;

            if (useRowIndentElement == null)
            {
                XElement newElement = new XElement("property",
                new XAttribute("name", "UseRowIndent"),
                    UseRowIndent.ToString());
                
                viewElements.Add(newElement);
            }
            else
            {
                useRowIndentElement.Value = UseRowIndent.ToString();
            }

            // Serializes the edited tree, replacing the caller's layout string.
            gridLayout = gridLayoutDocument.ToString();

            base.AddGridLayout(gridLayoutName, gridLayout);
        }
    }
}

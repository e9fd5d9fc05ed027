/*
 * Four display modes. NonSpecified comes first, so it is the value an unset ShowMode holds.
 */
using System.Windows;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.Common;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public enum ShowMode
    {
        NonSpecified,
        ActiveOnly,
        InactiveOnly,
        All
    }
}

/*
 * Declares a bool-returning delegate over an accounting-turnovers row and its tree-list node. It
 * has the same shape as the accounts-markers delegate, but the row type is for turnover rows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Sage.PL.FK.Api.BusinessLayer.Logic;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.Services;

namespace Sage.PL.FK.Api.ViewLayer.Views;

public delegate bool ExpandConditionAction(AccountingTurnoversTreeRow accountingTurnoversTreeRow, TreeListNode node);

/*
 * Delegate type that takes an accounts-markers row with its tree-list node and returns a bool for
 * that pair.
 */
using DevExpress.Xpf.Grid;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.Helpers;
public delegate bool AccountsMarkersExpandNodesConditionDelegate(AccountsMarkersTreeRow accountsMarkersTreeRow, TreeListNode node);

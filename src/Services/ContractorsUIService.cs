/*
 * Opens contractor-related windows and reports any failure through IShowMessage, so each public
 * method returns false instead of throwing. The contractor form opens through the card index
 * navigator only after a permission check, with the caller's arguments wrapped in
 * OpenEditFormArgs. The agreements list is shown through ClientFacade. The contractor view can be
 * preallocated ahead of time through the metadata view pool. A configuration flag is read lazily
 * and cached for the life of the instance.
 */
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.Users.Interfaces.Services;
using Sage.PL.Common.Metadata.API;
using System.Collections.Generic;
using System.Configuration;
using System;
using Sage.PL.DocumentsSystem;
using Sage.PL.CommonDocuments.Client;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
	public class ContractorsUIService : IContractorsUIService
	{
		public bool ShouldShowOldContractorForm => _shouldShowOldContractorForm.Value;

		/// <summary>
		/// Reads the "ShowOldContractorForm" app setting on first access only. A missing or
		/// unparsable value gives false.
		/// </summary>
		private readonly Lazy<bool> _shouldShowOldContractorForm = new Lazy<bool>(() =>
		{
			return !bool.TryParse(ConfigurationManager.AppSettings["ShowOldContractorForm"], out var showOldContractorForm) ? false : showOldContractorForm;
		});

		private readonly IShowMessage _showMessage;
		private readonly ICardIndexFormsNavigator _cardIndexFormsNavigator;
		private readonly IPermissionsManager _permissionsManager;
		private readonly IMetadataViewPool _metadataViewPool;

		public ContractorsUIService(IShowMessage showMessage, 
			ICardIndexFormsNavigator cardIndexFormsNavigator,
			IPermissionsManager permissionsManager,
			IMetadataViewPool metadataViewPool)
		{
			_permissionsManager = permissionsManager;
			_metadataViewPool = metadataViewPool;
			_showMessage = showMessage;
			_cardIndexFormsNavigator = cardIndexFormsNavigator;
		}

		public bool ShowContractorForm(int contractorId, 
			FormState formState, 
			IEnumerable<object> openArgs = null, 
			Dictionary<string, object> namedParams = null)
		{
			try
			{
				if (!CheckContractorFormReviewPermission())
				{
					return false;
				}

				// The caller's named parameters are copied first and "DataName" is added after
				// them.
				OpenEditFormArgs args = new OpenEditFormArgs("Contractor", formState, contractorId, openArgs);
				if (namedParams != null)
				{
					foreach (var paramName in namedParams.Keys)
					{
						args.NamedParams.Add(paramName, namedParams[paramName]);
					}
				}
				args.NamedParams.Add("DataName", "Contractor");

				_cardIndexFormsNavigator.OpenForm(args);
				return true;
			}
			catch (Exception e)
			{
				_showMessage.ShowError(e.GetMessage());
				return false;
			}
		}

		public bool ShowContractorAgreementsView(Guid contractorGuid, string contractorName)
		{
			try
			{
				// The agreement list control comes from the out parameter. It is shown in a
				// 640x480 window whose title includes the contractor name.
				ClientFacade.GetContractsControl(contractorGuid, out IContractorAgreementsControlProvider controlProvider);
				ClientFacade.ShowDocumentListControl(controlProvider.AgreementListControl, null, new System.Drawing.Size(640, 480), $"Umowy kontrahenta : {contractorName}", true);
			}
			catch (Exception e)
			{
				_showMessage.ShowError(e.GetMessage());
				return false;
			}

			return true;
		}

		private bool CheckContractorFormReviewPermission()
		{
			// A denial shows its own error and caption here, so ShowContractorForm only returns
			// false without a second message.
			if (!_permissionsManager.SafeVerifyAccess("{'SymfoniaERP':'6b12c9e0-7dde-425d-949b-e1bac2a03886'}"))
			{
				_showMessage.ShowError("Nie masz nadanych praw do przeglądania kontrahentów.\n" + "W celu zmiany praw zwróć się do administratora systemu.", "Brak uprawnień");
				return false;
			}
			return true;
		}

		public bool PreallocateContractorForm()
		{
			try
			{
				// With no pool this returns false without trying. Preallocation exceptions are
				// swallowed with no message, so callers only see false.
				if(_metadataViewPool != null)
				{
					_metadataViewPool.Preallocate("Contractor", PreallocateKind.PreallocationForPreview);
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}

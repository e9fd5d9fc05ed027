/*
 * Checks the services the module provides to the host against recording test services. It covers
 * contractor forms and agreements gated by a permission, opening objects from the operations
 * history, logout, and the order of validation messages. Tests read opened forms, shown messages,
 * asked and granted permissions and preallocations directly from those recording instances. The
 * CurrentProgramDate test sits in its own non-parallel collection because every host start
 * registers the filter function globally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserOperationsHistory;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.CommonDocuments.Client;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Services
{
    public class HostServicesTests
    {
        private readonly IContainerProvider host = TestHost.Start();

        private CardIndexFormsNavigator Forms => (CardIndexFormsNavigator)this.host.Resolve<ICardIndexFormsNavigator>();

        private ShowMessage Messages => (ShowMessage)this.host.Resolve<IShowMessage>();

        /// <summary>
        /// Grants the one permission asked so far. Single throws unless exactly one was asked, so
        /// this is called after one refused attempt.
        /// </summary>
        private void GrantTheRightAsked()
        {
            var permissions = (PermissionsManager)this.host.Resolve<IPermissionsManager>();
            permissions.Granted.Add(permissions.Asked.Single());
        }

        [Fact]
        public void ContractorFormOpensWithTheRightToViewContractors()
        {
            var contractors = this.host.Resolve<IContractorsUIService>();
            // Without the right, the form stays closed and the refusal message is shown.
            Assert.False(contractors.ShowContractorForm(5, FormState.Edit));
            Assert.StartsWith("Nie masz nadanych praw do przeglądania kontrahentów.", this.Messages.Messages.Single());

            this.GrantTheRightAsked();
            // Once the right is granted, an Edit form opens with the given Source. A call whose
            // DataName is not Contractor returns false and opens nothing, which leaves a single
            // opened form.
            Assert.True(contractors.ShowContractorForm(5, FormState.Edit, null, new Dictionary<string, object> { { "Source", "KSeF" } }));
            Assert.False(contractors.ShowContractorForm(5, FormState.ViewOnly, null, new Dictionary<string, object> { { "DataName", "Inny" } }));

            var form = this.Forms.Opened.Single();
            Assert.Equal(("Contractor", FormState.Edit, 5), (form.FormName, form.FormState, form.Id));
            // The named parameters keep the caller's Source and add the data name Contractor.
            Assert.Equal(new[] { "KSeF", "Contractor" }, form.NamedParams.Values);
            Assert.Equal(2, this.Messages.Messages.Count);
            Assert.True(contractors.PreallocateContractorForm());
            // Preallocation registers the Contractor view for preview.
            Assert.Equal(("Contractor", PreallocateKind.PreallocationForPreview), ((MetadataViewPool)this.host.Resolve<IMetadataViewPool>()).Preallocated.Single());
        }

        [Fact]
        public void ContractorsAgreementsAreShownInTheDocumentsList()
        {
            var contractors = this.host.Resolve<IContractorsUIService>();
            var contractor = Guid.NewGuid();
            // Agreements is a static dictionary keyed by contractor, so a fresh GUID keeps tests
            // from seeing each other's entries.
            ClientFacade.Agreements[contractor] = new List<string> { "UM/1/2025" };

            Assert.True(contractors.ShowContractorAgreementsView(contractor, "Hurtownia"));
            // A known contractor is shown with a title built from its name. An unknown one returns
            // false and shows the only message.
            Assert.False(contractors.ShowContractorAgreementsView(Guid.NewGuid(), "Nieznany"));

            Assert.Contains((ClientFacade.Agreements[contractor], "Umowy kontrahenta : Hurtownia"), ClientFacade.Shown);
            Assert.Single(this.Messages.Messages);
        }

        [Fact]
        public void HistoryDetailsOpenTheDocumentOrTheContractor()
        {
            var details = this.host.Resolve<IUserOperationsHistoryObjectDetailsUIService>();
            // This refused call makes the permission manager ask for the right, which is then
            // granted. Its refusal is Messages[0], hence Skip(1) below.
            this.host.Resolve<IContractorsUIService>().ShowContractorForm(5, FormState.ViewOnly);
            this.GrantTheRightAsked();

            // A document opens read-only with OpenArgs 2, -1, 0, where 2 is the RokId, and a
            // contractor opens by ObjectId. A document without an ObjectId and an unhandled
            // category each show the same no-preview message.
            details.ShowObjectView(new UserOperationsHistoryCardIndexDTO { Category = "Dokument", ObjectId = 12, RokId = 2 });
            details.ShowObjectView(new UserOperationsHistoryCardIndexDTO { Category = "Kontrahent", ObjectId = 5 });
            details.ShowObjectView(new UserOperationsHistoryCardIndexDTO { Category = "Dokument" });
            details.ShowObjectView(new UserOperationsHistoryCardIndexDTO { Category = "Konto", ObjectId = 1 });

            Assert.Equal(new[] { ("Document", FormState.ViewOnly, 12), ("Contractor", FormState.ViewOnly, 5) }, this.Forms.Opened.Select(f => (f.FormName, f.FormState, f.Id)));
            Assert.Equal(new object[] { 2, -1, 0 }, this.Forms.Opened[0].OpenArgs);
            Assert.Equal(new[] { "Podgląd nie jest możliwy.", "Podgląd nie jest możliwy." }, this.Messages.Messages.Skip(1));
        }

        [Fact]
        public void LogoutClosesTheCompany()
        {
            this.host.Resolve<ILogoutService>().Logout();

            Assert.True(((ShellNavigator)this.host.Resolve<IShellNavigator>()).CompanyClosed);
        }

        [Fact]
        public void ValidationMessagesAreShownErrorsFirst()
        {
            // Messages go in as Warning, Error, Information, and the window receives them as
            // Error, Warning, Information under the given title.
            var messages = new[] { MessageSeverity.Warning, MessageSeverity.Error, MessageSeverity.Information }.Select(s => new DataFieldMessage(s.ToString(), "/Dokument", s)).ToList();

            this.host.Resolve<IFkApiValidationInfoUIService>().ShowValidationMessages(messages, "Zapis dokumentu");

            var window = (ValidationInfoUIService)this.host.Resolve<IValidationInfoUIService>();
            Assert.Equal(("Zapis dokumentu", "Error Warning Information"), (window.Title, string.Join(" ", window.Shown.Select(m => m.Message))));
        }
    }

    /// <summary>
    /// The filter function is static: every start registers its date provider, so no other test starts a host meanwhile.
    /// </summary>
    [CollectionDefinition(nameof(CurrentProgramDateTests), DisableParallelization = true)]
    [Collection(nameof(CurrentProgramDateTests))]
    public class CurrentProgramDateTests
    {
        [Fact]
        public void CurrentProgramDateInAFilterIsThePostingDate()
        {
            // The container is not kept. Starting it only registers the function with a posting
            // date of 2025-03-31.
            TestHost.Start(TestHost.Data(new DateTime(2025, 3, 31)));
            var function = (ICustomFunctionOperatorFormattable)CriteriaOperator.GetCustomFunction("CurrentProgramDate");

            Assert.Equal(new DateTime(2025, 3, 31), function.Evaluate());
            // Formatted for a criteria string, the date becomes a quoted ISO literal.
            Assert.Equal("'2025-03-31'", function.Format(typeof(object)));
        }
    }
}

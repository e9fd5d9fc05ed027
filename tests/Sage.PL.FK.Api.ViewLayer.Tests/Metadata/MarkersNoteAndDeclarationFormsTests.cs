/*
 * Tests the accounts markers and RPD parameter forms, the account note form, declaration list
 * operations, contractor linking into declaration rows, and declaration metadata. Each operation
 * runs through host.Execute, and the test doubles resolved from the host are read or preset around
 * it. The contractors repository, navigator selections and memory dictionaries are such doubles.
 * Contractor linking reports its changes through a UseLinkAction callback, so the tests collect
 * the results in a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Metadata
{
    /// <summary>
    /// The accounts markers, RPD markers, account note and declaration forms.
    /// </summary>
    public class MarkersNoteAndDeclarationFormsTests
    {
        /// <summary>
        /// Account 201 exists in the test data and 999 does not.
        /// </summary>
        private const string Markers = "<AccountsMarkersParameters><Account>201;999</Account><ShowOnlyAssignedPositions>true</ShowOnlyAssignedPositions></AccountsMarkersParameters>";
        private readonly IContainerProvider host = TestHost.Start();

        [Fact]
        public void MarkersValidationUpdateAndClose()
        {
            var result = this.host.Execute("AccountsMarkersParameters", "Validation", Markers);
            // Here the error key keeps the full form path.
            Assert.Equal(new[] { "1. Podane konto: 999 nie istnieje." }, result.Errors["/AccountsMarkersParameters/Account"]);
            // Entries joined by "; " as the chart picker joins them, and a mask without a dash, are no missing accounts.
            Assert.Empty(this.host.Execute("AccountsMarkersParameters", "Validation", Markers.Replace("201;999", "201; 201-1; 20?")).Errors);

            // Subscribed before Update so the parameters-changed event is captured.
            var changed = this.host.Published<ParametersChangedEvent<AccountsMarkersParameters>>();
            // Update does not repeat the validation: the same input with 999 leaves no errors.
            result = this.host.Execute("AccountsMarkersParameters", "Update", Markers);
            Assert.Equal("201;999", changed.Single().Parameters.Account.Value);
            Assert.True(changed.Single().Parameters.ShowOnlyAssignedPositions.Value);
            Assert.Empty(result.Errors);
            // The result data echoes the submitted parameters; both sides are parsed so formatting
            // does not count.
            Assert.Equal(XDocument.Parse(Markers).ToString(), XDocument.Parse(result.ResultData).ToString());

            var closed = this.host.Published<PopupClosedEvent>();
            // Close publishes exactly one popup-closed event and ends the sequence.
            Assert.True(this.host.Execute("AccountsMarkersParameters", "Close", Markers).BreakOperationsSequence);
            Assert.Single(closed);
            Assert.True(this.host.Execute("AccountsMarkersParameters", "AfterLoad", Markers).BreakOperationsSequence);

            // Compared without formatting, so the element order and values must come back exactly
            // as sent.
            Assert.Equal("<AccountsMarkersRPDParameters><Year>2025</Year><IncludeBufferData>true</IncludeBufferData></AccountsMarkersRPDParameters>",
                XDocument.Parse(this.host.Execute("AccountsMarkersRPDParameters", "Update", "<AccountsMarkersRPDParameters><Year>2025</Year><IncludeBufferData>true</IncludeBufferData></AccountsMarkersRPDParameters>").ResultData).ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void AccountNoteIsCreatedChangedAndDeleted()
        {
            // Builds a note for record 12. The bool is lowercased because XML boolean text takes
            // "true"/"false", not "True".
            string Note(string text, bool important) => $"<AccountNote><RecordId>12</RecordId><NoteDescription>{text}</NoteDescription><IsImportantNote>{important.ToString().ToLowerInvariant()}</IsImportantNote></AccountNote>";
            var notes = this.host.Resolve<IAccountingRecordsRepositoryNote>();

            // Whitespace-only text is refused, unlike empty text below.
            Assert.False(this.host.Execute("AccountNote", "Update", Note(" ", false)).CanExecute);
            Assert.True(this.host.Execute("AccountNote", "Update", Note("Do wyjaśnienia", true)).CanExecute);
            var note = notes.ReadNote(12);
            // The stored note has typ 15, pole 2 for an important note, and the text in dane.
            Assert.Equal((15, 2, "Do wyjaśnienia"), (note.typ, (int)note.pole, note.dane));

            this.host.Execute("AccountNote", "Update", Note("Wyjaśnione", false));
            // Updating the same record overwrites the note, and a note that is not important has
            // pole 1.
            Assert.Equal((1, "Wyjaśnione"), ((int)notes.ReadNote(12).pole, notes.ReadNote(12).dane));

            // Empty text deletes the stored note instead of being refused.
            Assert.True(this.host.Execute("AccountNote", "Update", Note("", false)).CanExecute);
            Assert.Null(notes.ReadNote(12));
            Assert.True(this.host.Execute("AccountNote", "Validation", Note("", false)).CanExecute);
        }

        [Theory]
        [InlineData("CIT_D_Declaration", "AddItemToList", "PartCTab", "/CIT_D_Declaration/PartC")]
        [InlineData("CIT_D_Declaration", "AddItemToList", "PartDTab", "/CIT_D_Declaration/PartD")]
        [InlineData("CIT_D_Declaration_2024", "RemoveItemsFromList", "PartETab", "/CIT_D_Declaration_2024/PartE")]
        public void ListItemsMoveTheFocusToTheTabsPart(string form, string operation, string tab, string part)
        {
            // IsEdited and CurrentTabPage come from the host window; the tab decides which part
            // gets the focus.
            var parameters = new Dictionary<string, object> { { "IsEdited", true }, { "CurrentTabPage", tab } };

            // The data holds PartC even when the tab is PartD, so the focus follows the tab, not
            // the data.
            var result = this.host.Execute(form, operation, $"<{form}><PartC /></{form}>", parameters);

            Assert.Equal(part, result["SetFocus"]);
            var continuation = (Continuation)result["Continuation"];
            // The continuation repeats the same operation on the focused part's path.
            Assert.Equal((operation, part), (continuation.OperationName, continuation.DataXPath));

            parameters["IsEdited"] = false;
            // When the form is not being edited, nothing is focused and no data comes back.
            result = this.host.Execute(form, operation, $"<{form} />", parameters);
            Assert.Null(result["SetFocus"]);
            Assert.Null(result.ResultData);
        }

        /// <summary>
        /// The path has no leading slash. FocusedItem is a zero-based row index, and the
        /// changed-data paths use the one-based XPath index.
        /// </summary>
        private OperationResult LinkContractor(string path, string data, int focusedItem, List<OperationResult> linked)
        {
            Action<OperationResult> useLinkAction = linked.Add;
            return this.host.Execute(path, "LinkContractor", data, new Dictionary<string, object> { { "IsEdited", true }, { "FocusedItem", focusedItem }, { "UseLinkAction", useLinkAction } });
        }

        [Fact]
        public void LinkContractorFillsTheFocusedRow()
        {
            var contractors = (ContractorsRepository)this.host.Resolve<IContractorsRepository>();
            // The NIP carries a country prefix and a space, and the contractor has a default
            // address.
            contractors.Contractors.Add(new Contractor
            {
                Id = 5, Name = "Alfa", NIP = "DE 123456789", VIES = true,
                DefaultAddress = new Address { Country = "Niemcy", Place = "Berlin", PostalCode = "10115", Street = "Hauptstraße", HouseNo = "1" }
            });
            ((ShellNavigator)this.host.Resolve<IShellNavigator>()).Selections["Contractors"] = new List<object> { 5 };
            var linked = new List<OperationResult>();

            LinkContractor("VAT_UE_Declaration/PartF/VAT_UE_DeclarationPartF/VATIdentNumber", "<VAT_UE_Declaration />", 0, linked);
            // Row 0 becomes [1], and the NIP loses its "DE " prefix.
            Assert.Equal("123456789", linked.Single().ChangedData["/VAT_UE_Declaration/PartF/VAT_UE_DeclarationPartF[1]/VATIdentNumber"]);

            linked.Clear();
            // FocusedItem 1 fills the second row, [2].
            LinkContractor("CIT_D_Declaration/PartD/CIT_D_DeclarationPartD/FullName", "<CIT_D_Declaration />", 1, linked);
            var row = linked.Single().ChangedData;
            const string Row = "/CIT_D_Declaration/PartD/CIT_D_DeclarationPartD[2]/";
            Assert.Equal("Alfa", row[Row + "FullName"]);
            Assert.Equal("123456789", row[Row + "Nip"]);
            Assert.Equal(5, row[Row + "ContractorId"]);
            Assert.Equal("Berlin", row[Row + "Place"]);
            // The link fills ten fields of the row in one change set.
            Assert.Equal(10, row.Count);

            // A correction row may be changed only when its status is "Jest".
            linked.Clear();
            const string Correction = "<VAT_UEK_Declaration><PartF><VAT_UEK_DeclarationPartF><CorrectionStatus>Nie</CorrectionStatus></VAT_UEK_DeclarationPartF></PartF></VAT_UEK_Declaration>";
            LinkContractor("VAT_UEK_Declaration/PartF/VAT_UEK_DeclarationPartF/VATIdentNumber", Correction, 0, linked);
            // With status "Nie" the link action is never called.
            Assert.Empty(linked);
            LinkContractor("VAT_UEK_Declaration/PartF/VAT_UEK_DeclarationPartF/VATIdentNumber", Correction.Replace(">Nie<", ">Jest<"), 0, linked);
            Assert.Single(linked);
        }

        [Fact]
        public void DeclarationFormsDictionariesOperationsAndUIMetadata()
        {
            // Resolved under the CIT_PD path; the same service also answers for CIT_D paths below.
            var service = this.host.Resolve<IDataOperationsService>("/CIT_PD_Declaration");
            var dictionaries = ((MemoryElementsRepository)this.host.Resolve<IMemoryElementsRepository>()).Dictionaries;

            // The shortcuts must come in this order, as the dictionaries list them.
            Assert.Equal(new[] { "1", "2", "3", "4" }, dictionaries["RelatedEntityIsDictionary"].Select(e => e.Shortcut));
            Assert.Equal(new[] { "1", "2", "8" }, dictionaries["ForeignIdentificationNumberKindDictionary"].Select(e => e.Shortcut));
            Assert.Equal(new[] { "AddItemToList", "RemoveItemsFromList" }, service.GetOperations("/CIT_D_Declaration").Select(o => o.Name));
            // LinkContractor is registered on the row's FullName field path, not on the form.
            Assert.Equal("LinkContractor", service.GetOperation("/CIT_PD_Declaration/PartD/CIT_PD_DeclarationPartD/FullName", "LinkContractor").Name);
            Assert.Null(service.GetOperation("/CIT_D_Declaration", "Update"));
            // An unregistered operation is reported as not implemented rather than throwing.
            Assert.Contains("nie jest zaimplementowana", service.CanExecuteOperation(new ExecuteOperationArgs { OperationName = "Update", DataXPath = "/CIT_D_Declaration" }).Message);

            var ui = this.host.Resolve<IUIMetadataService>("/DeclarationParameters");
            // The UI metadata service returns the given metadata, re-serialized, so it is compared
            // after parsing.
            Assert.Equal(XDocument.Parse("<Form><Field Name='Year' /></Form>").ToString(), ui.GetUIMetadata(new ExecuteUIOperationArgs { UIMetadata = "<Form><Field Name='Year' /></Form>" }).UIMetadata);
            // Without input metadata the result holds null.
            Assert.Null(ui.GetUIMetadata(new ExecuteUIOperationArgs()).UIMetadata);
        }
    }
}

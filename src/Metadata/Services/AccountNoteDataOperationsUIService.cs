/*
 * Handles the metadata operations of an account note form, accepting Validation, Update and
 * CustomClose and turning any other name into a warning result. Each ExecuteOperation call runs
 * inside an OperationContext. Update builds an AccountNote from the form data and looks up the
 * stored note by record id. It then deletes, updates or creates that note, depending on whether a
 * note already exists and whether the new description is blank. Validation always succeeds, and
 * CustomClose returns success with BreakOperationsSequence set.
 */
using Sage.PL.Common.Application;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.Extensions;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    public class AccountNoteDataOperationsUIService : IDataOperationsService
    {
        private readonly IAccountingRecordsRepository _accountingRecordsRepository;
        private readonly IMetadataDTOFactory _metadataDTOFactory;
        private readonly IAccountingRecordsRepositoryNote _accountingRecordsRepositoryNote;

        public AccountNoteDataOperationsUIService(IAccountingRecordsRepository accountingRecordsRepository, IMetadataDTOFactory metadataDTOFactory,
            IAccountingRecordsRepositoryNote accountingRecordsRepositoryNote)
        {
            _accountingRecordsRepository = accountingRecordsRepository;
            _metadataDTOFactory = metadataDTOFactory;
            _accountingRecordsRepositoryNote = accountingRecordsRepositoryNote;
        }

        /// <summary>
        /// Rebuilds the full operation list for the path and picks the entry with the given name.
        /// </summary>
        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            return GetOperations(dataXPath).GetOperationByName(operationName);
        }

        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            // Only these three names report true; any other name, including unknown ones, reports
            // false.
            switch (operationArgs.OperationName)
            {
                case "Update":
                case "Validation":
                case "CustomClose":
                    return new OperationResult(operationArgs, true);

                default:
                    return new OperationResult(operationArgs, false);
            }
        }

        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            using (new OperationContext())
            {
                switch (operationArgs.OperationName)
                {
                    case "Update":
                        return ExecuteUpdate(operationArgs);

                    case "Validation":
                        return Validation(operationArgs);

                    case "CustomClose":
                        // Succeeds without touching data, flagged with BreakOperationsSequence.
                        return new OperationResult(operationArgs, true) { BreakOperationsSequence = true };

                    default:
                        // An unrecognised name yields a warning result naming the operation rather
                        // than throwing.
                        return ExecuteOperationNotImplemented(operationArgs);
                }
            }
        }

        private OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            return new OperationResult(operationArgs, "Operacja '" + operationArgs.OperationName + "' nie jest zaimplementowana", MessageSeverity.Warning);
        }

        private OperationResult Validation(ExecuteOperationArgs operationArgs)
        {
            // No checks are made here, so Update receives whatever the form holds.
            return new OperationResult(operationArgs, true);
        }

        private OperationResult ExecuteUpdate(ExecuteOperationArgs operationArgs)
        {
            AccountNote accountNote = _metadataDTOFactory.Create<AccountNote>(operationArgs);

            // The note is stored with pole 1 by default and 2 when it is marked important.
            short pole = 1;

            if (accountNote.IsImportantNote.Value)
            {
                pole = 2;
            }

            // Built before the lookup so the same object serves both the update and the create
            // path.
            NotesDTO newNote = new NotesDTO()
            {
                typ = 15,
                rokId = 0,
                pole = pole,
                idExt = accountNote.RecordId.Value,
                dane = accountNote.NoteDescription.Value,
            };

            // Lookup is by record id; a null result means no note is stored for this record yet.
            NotesDTO currentNote = _accountingRecordsRepositoryNote.ReadNote(accountNote.RecordId.Value);

            if (currentNote != null)
            {
                // A blank or whitespace-only description on an existing note removes it instead of
                // saving empty text.
                if (string.IsNullOrWhiteSpace(accountNote.NoteDescription.Value))
                {
                    _accountingRecordsRepositoryNote.DeleteNote(currentNote);
                    return new OperationResult(operationArgs, true);
                }
                else
                {
                    _accountingRecordsRepositoryNote.UpdateNote(newNote);
                    return new OperationResult(operationArgs, true);
                }
            }

            // With no stored note, a blank description saves nothing and the operation reports
            // false.
            if (!string.IsNullOrWhiteSpace(newNote.dane))
            {
                _accountingRecordsRepositoryNote.CreateNote(newNote);
                return new OperationResult(operationArgs, true);
            }

            return new OperationResult(operationArgs, false);
        }

        public IList<DataOperation> GetOperations(string dataXPath)
        {
            // Listed in the order Validation, Update, CustomClose.
            return new List<DataOperation>
            {
                new DataOperation(dataXPath, "Validation"),
                new DataOperation(dataXPath, "Update"),
                new DataOperation(dataXPath, "CustomClose"),
            };
        }

        /// <summary>
        /// A new array holding the single root-joined path is created on every access.
        /// </summary>
        public static IList<string> DataXPaths => new[]
        {
            XPathExtensions.JoinWithRoot("AccountNote"),
        };
    }
}

/*
 * Serves operations for declaration forms. It tells the host which operations each data path
 * offers, checks them and runs them, and it seeds two lookup dictionaries when constructed. Static
 * XPath fields name the list rows and fields involved. GetOperations and CanExecuteOperation use
 * them to advertise and gate AddItemToList, RemoveItemsFromList and LinkContractor, and
 * ExecuteOperation dispatches to the handlers. List edits on the CIT_D roots go through the DTO
 * factory, which returns a result with focus hints for the current tab. Contractor linking opens
 * the contractor picker and reports the changed row fields through a callback passed in the
 * parameters, not through the returned result.
 */
#region

using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Enums;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Business.Interfaces.Contractors.Tools;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using DevExpress.Xpf.Core;
using Sage.PL.App.Interfaces.Enums;
#endregion

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    /// <summary>
    /// Metadata UI operations for implementation of declarations
    /// </summary>
    public class DeclarationDataOperationsUIService : IDataOperationsService
    {
        private readonly IDataToValuesService dataToValuesService;
        private readonly IContractorsRepository contractorsRepository;
        private readonly IFkNavigator fkNavigator;
        private readonly IMetadataDTOFactory metadataDTOFactory;
        private readonly IMemoryElementsRepository memoryElementsRepository;

        /// <summary>
        /// Leaf and element names used to build the XPath fields below. The PartF, PartC, PartD and
        /// PartE names are also the row elements whose index is set from the focused grid row.
        /// </summary>
        private const string VATIdentNumber = "VATIdentNumber";
        private const string VATIdentNumber2 = "VATIdentNumber2";
        private const string VAT_UE_DeclarationPartF = "VAT_UE_DeclarationPartF";
        private const string VAT_UEK_DeclarationPartF = "VAT_UEK_DeclarationPartF";

        private const string FullName = "FullName";
        private const string CIT_D_Declaration = "CIT_D_Declaration";
        private const string CIT_D_Declaration_2024 = "CIT_D_Declaration_2024";
        private const string CIT_D_DeclarationPartC = "CIT_D_DeclarationPartC";
        private const string CIT_D_DeclarationPartD = "CIT_D_DeclarationPartD";
        private const string CIT_D_Declaration_2024PartC = "CIT_D_Declaration_2024PartC";
        private const string CIT_D_Declaration_2024PartE = "CIT_D_Declaration_2024PartE";
        private const string CIT_PD_Declaration = "CIT_PD_Declaration";
        private const string CIT_PD_DeclarationPartD = "CIT_PD_DeclarationPartD";

        /// <summary>
        /// Constructs <see cref="DeclarationDataOperationsUIService"/>.
        /// </summary>
        public DeclarationDataOperationsUIService(IDataToValuesService dataToValuesService,
            IContractorsRepository contractorsRepository,
            IFkNavigator fkNavigator,
            IMetadataDTOFactory metadataDTOFactory,
            IMemoryElementsRepository memoryElementsRepository)
        {
            this.dataToValuesService = dataToValuesService;
            this.contractorsRepository = contractorsRepository;
            this.fkNavigator = fkNavigator;
            this.metadataDTOFactory = metadataDTOFactory;
            this.memoryElementsRepository = memoryElementsRepository;
            // Both lookup dictionaries are pushed into the memory repository, under fixed names,
            // on every construction and before the service handles any operation.
            InitializeRelatedEntityIsRepository();
            InitializeForeignIdentificationNumberKindRepository();
        }
        private void InitializeRelatedEntityIsRepository()
        {
            List<DictionaryElement> data = new List<DictionaryElement>();
            // Entries are stored in this order with shortcuts 1 to 4, and the titles are kept
            // exactly as written.
            data.Add(new DictionaryElement { Shortcut = "1", Title = "podmiotem, który spełnia warunki, o których mowa w art. 24aa ust. 2 pkt 1 - 3 ustawy" });
            data.Add(new DictionaryElement { Shortcut = "2", Title = "spółką niebędącą osobą prawną mającą siedzibę lub zarząd na terytorium Rzeczypospolitej Polskiej, o której mowa w art. 24aa ust. 14 pkt 1 ustawy" });
            data.Add(new DictionaryElement { Shortcut = "3", Title = "podmiotem niemającym siedziby lub zarzadu na terytorium Rzeczypospolitej Polskiej, o którym mowa w art. 24aa ust. 14 pkt 2 ustawy" });
            data.Add(new DictionaryElement { Shortcut = "4", Title = "podmiotem, który spełnia warunki, o których mowa w art. 24aa ust. 15 ustawy" });

            this.memoryElementsRepository.CreateOrUpdateDictionary("RelatedEntityIsDictionary", data);
        }

        private void InitializeForeignIdentificationNumberKindRepository()
        {
            List<DictionaryElement> data = new List<DictionaryElement>();
            // The shortcuts jump from 2 to 8, so shortcut values are stored as given and do not
            // follow list position.
            data.Add(new DictionaryElement { Shortcut = "1", Title = "numer identyfikacyjny TIN" });
            data.Add(new DictionaryElement { Shortcut = "2", Title = "identyfikator ubezpieczeniowy" });
            data.Add(new DictionaryElement { Shortcut = "8", Title = "inny numer identyfikacyjny" });

            this.memoryElementsRepository.CreateOrUpdateDictionary("ForeignIdentificationNumberKindDictionary", data);
        }

        /// <summary>
        /// Row-level paths made of root, part and the repeated row element. They are the prefixes
        /// that LinkContractor and CanModifyFocusedElement test field paths against.
        /// </summary>
        private static readonly string XPath_VAT_UE_Declaration_PartF_Row = XPathExtensions
            .JoinWithRoot("VAT_UE_Declaration", "PartF", VAT_UE_DeclarationPartF);

        private static readonly string XPath_VAT_UEK_Declaration_PartF_Row = XPathExtensions
            .JoinWithRoot("VAT_UEK_Declaration", "PartF", VAT_UEK_DeclarationPartF);

        private static readonly string XPath_CIT_D_DeclarationPartC_Row = XPathExtensions
            .JoinWithRoot(CIT_D_Declaration, "PartC", CIT_D_DeclarationPartC);

        private static readonly string XPath_CIT_D_DeclarationPartD_Row = XPathExtensions
            .JoinWithRoot(CIT_D_Declaration, "PartD", CIT_D_DeclarationPartD);

        private static readonly string XPath_CIT_D_Declaration_2024PartC_Row = XPathExtensions
            .JoinWithRoot(CIT_D_Declaration_2024, "PartC", CIT_D_Declaration_2024PartC);

        private static readonly string XPath_CIT_D_Declaration_2024PartE_Row = XPathExtensions
            .JoinWithRoot(CIT_D_Declaration_2024, "PartE", CIT_D_Declaration_2024PartE);

        /// <summary>
        /// Root paths of the two CIT_D declarations, the only paths where the list add and remove
        /// operations are offered and forwarded.
        /// </summary>
        private static readonly string XPath_CIT_D_Declaration = XPathExtensions
            .JoinWithRoot(CIT_D_Declaration);

        private static readonly string XPath_CIT_D_Declaration_2024 = XPathExtensions
            .JoinWithRoot(CIT_D_Declaration_2024);

        private static readonly string XPath_CIT_PD_DeclarationPartD_Row = XPathExtensions
            .JoinWithRoot(CIT_PD_Declaration, "PartD", CIT_PD_DeclarationPartD);

        private static readonly string XPath_CIT_PD_Declaration = XPathExtensions
            .JoinWithRoot(CIT_PD_Declaration);

        /// <summary>
        /// Field paths on which LinkContractor is offered. Static initializers run in textual
        /// order, so this array and allOperations must stay below the XPath fields they read, or
        /// they would capture null entries.
        /// </summary>
        private static string[] linkOperations = {
            XPathExtensions.JoinWithRoot(XPath_VAT_UE_Declaration_PartF_Row, VATIdentNumber),
            XPathExtensions.JoinWithRoot(XPath_VAT_UE_Declaration_PartF_Row, VATIdentNumber2),
            XPathExtensions.JoinWithRoot(XPath_VAT_UEK_Declaration_PartF_Row, VATIdentNumber),
            XPathExtensions.JoinWithRoot(XPath_VAT_UEK_Declaration_PartF_Row, VATIdentNumber2),
            XPathExtensions.JoinWithRoot(XPath_CIT_D_DeclarationPartC_Row, FullName),
            XPathExtensions.JoinWithRoot(XPath_CIT_D_DeclarationPartD_Row, FullName),
            XPathExtensions.JoinWithRoot(XPath_CIT_D_Declaration_2024PartC_Row, FullName),
            XPathExtensions.JoinWithRoot(XPath_CIT_D_Declaration_2024PartE_Row, FullName),
            XPathExtensions.JoinWithRoot(XPath_CIT_PD_DeclarationPartD_Row, FullName)
        };

        /// <summary>
        /// All paths this service answers for, exposed through DataXPaths. The CIT_PD root is
        /// registered here, but GetOperations returns an empty list for it.
        /// </summary>
        private static string[] allOperations = new[] {
            XPath_CIT_D_Declaration,
            XPath_CIT_D_Declaration_2024,
            XPath_CIT_PD_Declaration,
        }.Concat(linkOperations).ToArray();

        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            // A null parameter object gives false. A non-null one must be a Dictionary holding the
            // IsEdited key with a bool or null value, otherwise the cast or the indexer throws.
            bool isEdited = ((bool?)((Dictionary<string, object>)operationArgs.OperationParams)?["IsEdited"]).GetValueOrDefault();
            
            switch (operationArgs.OperationName)
            {
                case "LinkContractor":
                case "AddItemToList":
                case "RemoveItemsFromList":
                    // All three supported operations get the same answer, built from the IsEdited
                    // flag. The data path is not checked here.
                    return new OperationResult(operationArgs, isEdited);

                default:
                    // Any other operation name gets the not-implemented error result.
                    return ExecuteOperationNotImplemented(operationArgs);
            }
        }

        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            // Runs the same check first. A null check result, or one whose CanExecute is not
            // false, lets dispatch continue; a refusal returns a bare result with no changes.
            if (CanExecuteOperation(operationArgs)?.CanExecute == false)
            {
                return new OperationResult(operationArgs);
            }

            switch (operationArgs.OperationName)
            {
                case "LinkContractor":
                    return LinkContractor(operationArgs);
                case "AddItemToList":
                    return ExecuteAddItemToList(operationArgs);
                case "RemoveItemsFromList":
                    return ExecuteRemoveItemsFromList(operationArgs);
                default:
                    return ExecuteOperationNotImplemented(operationArgs);
            }
        }

        /// <summary>
        /// Shared body of AddItemToList and RemoveItemsFromList. The operationName parameter only
        /// labels the Continuation placed in the result.
        /// </summary>
        private OperationResult CIT_D_ForwardOperation(ExecuteOperationArgs operationArgs, string operationName)
        {
            // Works only on the exact CIT_D or CIT_D 2024 root path. Any other path, including row
            // or field paths below those roots, falls through to the not-implemented error.
            if (operationArgs.DataXPath == XPath_CIT_D_Declaration || operationArgs.DataXPath == XPath_CIT_D_Declaration_2024)
            {
                IComplexTypeWrapper cit_d;

                // Inside the equality check this prefix test is true only for the 2024 root, which
                // selects the 2024 DTO type; the older root gets the original type.
                if (operationArgs.DataXPath.StartsWith(XPath_CIT_D_Declaration_2024))
                {
                    cit_d = this.metadataDTOFactory.Create<CIT_D_Declaration_2024>(operationArgs, true);
                }
                else
                {
                    cit_d = this.metadataDTOFactory.Create<CIT_D_Declaration>(operationArgs, true);
                }

                // The result comes from the factory. This method only adds focus keys to it.
                OperationResult result = this.metadataDTOFactory.GetResult(cit_d, operationArgs);

                string currentTabPage = operationArgs.GetParam<string>("CurrentTabPage");
                string focusedElementPath = string.Empty;

                // Tab names map to part paths under the same root. For example, PartDTab on the
                // 2024 root gives the root joined with PartD. A missing or unlisted tab leaves the
                // path empty.
                switch (currentTabPage)
                {
                    case "PartCTab":
                        focusedElementPath = XPathExtensions.Join(operationArgs.DataXPath, "PartC");
                        break;
                    case "PartDTab":
                        focusedElementPath = XPathExtensions.Join(operationArgs.DataXPath, "PartD");
                        break;
                    case "PartETab":
                        focusedElementPath = XPathExtensions.Join(operationArgs.DataXPath, "PartE");
                        break;
                }

                // Focus keys are added only when a tab matched, so for other tabs the factory
                // result comes back untouched.
                if (!string.IsNullOrEmpty(focusedElementPath))
                {
                    result["SetFocus"] = focusedElementPath;
                    result["Continuation"] = new Continuation(operationName, focusedElementPath);
                }

                return result;
            }

            return ExecuteOperationNotImplemented(operationArgs);
        }

        private OperationResult ExecuteAddItemToList(ExecuteOperationArgs operationArgs)
        {
            return CIT_D_ForwardOperation(operationArgs, "AddItemToList");
        }

        private OperationResult ExecuteRemoveItemsFromList(ExecuteOperationArgs operationArgs)
        {
            return CIT_D_ForwardOperation(operationArgs, "RemoveItemsFromList");
        }

        /// <summary>
        /// Checks if the currently modified element will be correctable
        /// </summary>
        /// <param name="operationArgs"></param>
        private bool CanModifyFocusedElement(ExecuteOperationArgs operationArgs)
        {
            // Checking if the operation was run outside the correction list
            if (operationArgs.DataXPath.StartsWith(XPath_VAT_UE_Declaration_PartF_Row) ||
                operationArgs.DataXPath.StartsWith(XPath_CIT_D_DeclarationPartC_Row) ||
                operationArgs.DataXPath.StartsWith(XPath_CIT_D_Declaration_2024PartC_Row) ||
                operationArgs.DataXPath.StartsWith(XPath_CIT_D_DeclarationPartD_Row) ||
                operationArgs.DataXPath.StartsWith(XPath_CIT_D_Declaration_2024PartE_Row) ||
                operationArgs.DataXPath.StartsWith(XPath_CIT_PD_DeclarationPartD_Row))
            {
                // Rows of VAT_UE and of the CIT parts are always modifiable. VAT_UEK is not in
                // this list, so its paths go on to the correction-status check below.
                return true;
            }

            // Checking if the currently modified line will become corrected
            var focusedItem = (((Dictionary<string, object>)operationArgs.OperationParams))["FocusedItem"] as int?;
            // FocusedItem must be present in the parameters, because the indexer throws otherwise.
            // A null, non-int or negative value allows the change.
            if (focusedItem == null || focusedItem < 0)
            {
                return true;
            }

            // Grid rows are 0-based and XPath positions are 1-based, so FocusedItem 2 sets the
            // VAT_UEK row element to position 3. The parent of that path is the row, which is
            // joined with CorrectionStatus to reach that row's status field.
            string xPath = XPathExtensions.JoinWithRoot(XPathExtensions
                .Parent(operationArgs.DataXPath
                    .SetElementIndex(VAT_UEK_DeclarationPartF, focusedItem.Value + 1)), "CorrectionStatus");

            var data = operationArgs.Data.GetXDocument();
            // Only an exact, case-sensitive match with "Jest" permits the change. A missing value
            // or any other text blocks it.
            return string.Equals(dataToValuesService.GetValueByXPath(data, xPath, typeof(string)) as string, "Jest");
        }

        private OperationResult LinkContractor(ExecuteOperationArgs operationArgs)
        {
            // A refused row returns an empty result, and no picker opens.
            if (!CanModifyFocusedElement(operationArgs))
            {
                return new OperationResult(operationArgs);
            }

            // The caller passes a callback under UseLinkAction. The changes reach the caller only
            // through that callback, never in the value this method returns.
            var useLinkAction = operationArgs.GetParam<object>("UseLinkAction");
            var rowIndex = (((Dictionary<string, object>)operationArgs.OperationParams))["FocusedItem"] as int?;
            // FocusedItem must be present here as well; without a usable row index there is no row
            // to write into.
            if (rowIndex == null || rowIndex < 0)
            {
                return new OperationResult(operationArgs);
            }

            // If there is no callback of this exact delegate type, nothing is linked and only the
            // empty result below is returned.
            if (useLinkAction is Action<OperationResult> resultAction)
            {
                // The picker reports the chosen id in its callback. The change set is built inside
                // that callback, so operationArgs and rowIndex are captured from this call.
                fkNavigator.ChoseContractor(this, 0, (id) =>
                   {
                       var contractor = contractorsRepository.GetContractor(id);
                       // An id that resolves to no contractor means resultAction is never called,
                       // so the caller sees no change.
                       if (contractor is not null)
                       {
                            var changed = new Dictionary<string, object>();

                           if (operationArgs.DataXPath.StartsWith(XPath_CIT_D_DeclarationPartC_Row) ||
                               operationArgs.DataXPath.StartsWith(XPath_CIT_D_DeclarationPartD_Row) ||
                               operationArgs.DataXPath.StartsWith(XPath_CIT_D_Declaration_2024PartC_Row) ||
                               operationArgs.DataXPath.StartsWith(XPath_CIT_D_Declaration_2024PartE_Row))
                           {
                               string partCDPath;
                               // Chooses the row element whose index must be set. The tests follow
                               // the outer condition, and the final else covers the 2024 PartE
                               // path.
                               if (operationArgs.DataXPath.StartsWith(XPath_CIT_D_DeclarationPartC_Row))
                               {
                                   partCDPath = CIT_D_DeclarationPartC;
                               }
                               else if (operationArgs.DataXPath.StartsWith(XPath_CIT_D_DeclarationPartD_Row))
                               {
                                   partCDPath = CIT_D_DeclarationPartD;
                               }
                               else if (operationArgs.DataXPath.StartsWith(XPath_CIT_D_Declaration_2024PartC_Row))
                               {
                                   partCDPath = CIT_D_Declaration_2024PartC;
                               }
                               else
                               {
                                   partCDPath = CIT_D_Declaration_2024PartE;
                               }

                               // The field path keeps its leaf, so the first changed key is the
                               // linked field itself in the focused row. For example, FocusedItem
                               // 0 gives row position 1.
                               var xPath = operationArgs.DataXPath.SetElementIndex(partCDPath, rowIndex.Value + 1);
                               FillContractorData(operationArgs, contractor, xPath, changed);
                           }
                           else if (operationArgs.DataXPath.StartsWith(XPath_CIT_PD_DeclarationPartD_Row))
                           {
                               var partCDPath = CIT_PD_DeclarationPartD;
                               var xPath = operationArgs.DataXPath.SetElementIndex(partCDPath, rowIndex.Value + 1);
                               FillContractorData(operationArgs, contractor, xPath, changed);
                           }
                           else
                           {
                               // Any other linked path is a VAT_UE or VAT_UEK identification
                               // field. The key is whichever of VATIdentNumber or VATIdentNumber2
                               // was linked, and for VIES contractors the NIP goes through
                               // TrimNIPUECountry first.
                               var xPathPartF = operationArgs.DataXPath.StartsWith(XPath_VAT_UE_Declaration_PartF_Row) ? VAT_UE_DeclarationPartF : VAT_UEK_DeclarationPartF;
                               var xPath = operationArgs.DataXPath.SetElementIndex(xPathPartF, rowIndex.Value + 1);
                               changed.Add(xPath, contractor.VIES ? contractor.NIP.TrimNIPUECountry() : contractor.NIP);
                           }

                           // The callback receives all collected changes at once.
                           resultAction(new OperationResult(operationArgs, changed));
                       }
                   });
            }

            // Returns at once; linked data, if any, arrives later through the callback.
            return new OperationResult(operationArgs);
        }

        /// <summary>
        /// Writes contractor data into sibling fields of one row. Each ReplaceLeaf swaps only the
        /// last path segment, so every key stays in the row given by dataXPath. The leaves are all
        /// distinct, which Dictionary.Add requires.
        /// </summary>
        void FillContractorData(ExecuteOperationArgs operationArgs, Contractor contractor, string dataXPath, Dictionary<string, object> changed)
        {
            changed.Add(dataXPath, contractor.Name);
            // Only the CIT_PD PartD, CIT_D PartD and CIT_D 2024 PartE rows get a Nip entry.
            if (operationArgs.DataXPath.StartsWith(XPath_CIT_PD_DeclarationPartD_Row) ||
                operationArgs.DataXPath.StartsWith(XPath_CIT_D_DeclarationPartD_Row) ||
                operationArgs.DataXPath.StartsWith(XPath_CIT_D_Declaration_2024PartE_Row))
            {
                dataXPath = dataXPath.ReplaceLeaf("Nip");
                var nip = contractor.VIES ? contractor.NIP.TrimNIPUECountry() : contractor.NIP;
                // An empty or whitespace NIP becomes "BD" for the CIT_D rows but an empty string
                // for CIT_PD rows.
                if (!operationArgs.DataXPath.StartsWith(XPath_CIT_PD_DeclarationPartD_Row))
                {
                    changed.Add(dataXPath, string.IsNullOrWhiteSpace(nip) ? "BD" : nip);
                }
                else
                {
                    changed.Add(dataXPath, string.IsNullOrWhiteSpace(nip) ? "" : nip);
                }
            }

            // From here every row type gets the contractor id and the default address. Since
            // ReplaceLeaf swaps only the last segment, starting from the Name path or from the Nip
            // path yields the same keys.
            dataXPath = dataXPath.ReplaceLeaf("ContractorId");
            changed.Add(dataXPath, contractor.Id);

            dataXPath = dataXPath.ReplaceLeaf("Country");
            changed.Add(dataXPath, contractor.DefaultAddress.Country);

            dataXPath = dataXPath.ReplaceLeaf("Province");
            changed.Add(dataXPath, contractor.DefaultAddress.Province);

            dataXPath = dataXPath.ReplaceLeaf("Place");
            changed.Add(dataXPath, contractor.DefaultAddress.Place);

            dataXPath = dataXPath.ReplaceLeaf("PostCode");
            changed.Add(dataXPath, contractor.DefaultAddress.PostalCode);

            dataXPath = dataXPath.ReplaceLeaf("Street");
            changed.Add(dataXPath, contractor.DefaultAddress.Street);

            dataXPath = dataXPath.ReplaceLeaf("HouseNo");
            changed.Add(dataXPath, contractor.DefaultAddress.HouseNo);

            dataXPath = dataXPath.ReplaceLeaf("ApartmentNo");
            changed.Add(dataXPath, contractor.DefaultAddress.ApartmentNo);
        }

        /// <summary>
        /// Gets the result indicating operation is not implemented.
        /// </summary>
        /// <param name="operationArgs">The operation.</param>
        /// <returns>Operation result.</returns>
        public OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            // The message includes the operation name and the data path, and it is flagged as an
            // error.
            return new OperationResult(operationArgs, $"Operacja '{operationArgs.OperationName}' dla danych '{operationArgs.DataXPath}' nie jest zaimplementowana", MessageSeverity.Error);
        }

        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            // CRUD operation names yield null instead of a lookup.
            if (Sage.PL.Common.Metadata.API.Enums.CRUDOperations.IsCRUD(operationName))
            {
                return null;
            }

            // Other names are looked up among the operations built for this exact path.
            return this.GetOperations(dataXPath).GetOperationByName(operationName);
        }

        public IList<DataOperation> GetOperations(string dataXPath)
        {
            List<DataOperation> operations = new List<DataOperation>();

            // wskażmy, które operacje są dostępne dla właściwości modelu danych o określonych XPath
            if (dataXPath == XPath_CIT_D_Declaration ||
                dataXPath == XPath_CIT_D_Declaration_2024)
            {
                // Root paths get the two list operations, marked BuildIn.
                operations.Add(new DataOperation(dataXPath, "AddItemToList", "BuildIn"));
                operations.Add(new DataOperation(dataXPath, "RemoveItemsFromList", "BuildIn"));
            }
            else if (linkOperations.Contains(dataXPath))
            {
                // Matching is by exact string, so only paths equal to a linkOperations entry get
                // LinkContractor, tagged AppSide and WithUI. Other paths return an empty list.
                operations.Add(new DataOperation(dataXPath, "LinkContractor", "AppSide", "WithUI"));
            }

            return operations;
        }

        /// <summary>
        /// Returns the static array itself, so every call shares the same instance.
        /// </summary>
        public static IList<string> DataXPaths { get { return allOperations; } }
    }
}

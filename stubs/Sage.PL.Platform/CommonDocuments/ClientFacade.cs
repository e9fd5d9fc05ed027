// Stand-in for the host's documents system client (Sage.PL.CommonDocuments.Client,
// Sage.PL.DocumentsSystem): no window is shown; a contractor's agreements list holds the agreements
// the host (a test, the example) set, and the facade keeps the lists it was asked to show.
using System;
using System.Collections.Generic;
using System.Drawing;
using Sage.PL.DocumentsSystem;

namespace Sage.PL.DocumentsSystem
{
    /// <summary>
    /// The controls of a contractor's agreements.
    /// </summary>
    public interface IContractorAgreementsControlProvider
    {
        object AgreementListControl { get; }
    }

    /// <summary>
    /// A contractor's agreements, as a list.
    /// </summary>
    public class ContractorAgreementsControlProvider : IContractorAgreementsControlProvider
    {
        public ContractorAgreementsControlProvider(List<string> agreements)
        {
            this.AgreementListControl = agreements;
        }

        public object AgreementListControl { get; }
    }
}

namespace Sage.PL.CommonDocuments.Client
{
    public static class ClientFacade
    {
        /// <summary>
        /// The agreements of each contractor.
        /// </summary>
        public static Dictionary<Guid, List<string>> Agreements { get; } = new Dictionary<Guid, List<string>>();

        /// <summary>
        /// The lists shown, with their titles.
        /// </summary>
        public static List<(object Control, string Title)> Shown { get; } = new List<(object, string)>();

        public static void GetContractsControl(Guid contractorGuid, out IContractorAgreementsControlProvider controlProvider)
        {
            controlProvider = Agreements.TryGetValue(contractorGuid, out List<string> agreements) ? new ContractorAgreementsControlProvider(agreements) : null;
        }

        public static void ShowDocumentListControl(object control, object owner, Size size, string title, bool modal)
        {
            Shown.Add((control, title));
        }
    }
}

/*
 * Supplies UI metadata for the DeclarationParameters root path listed in DataXPaths. Incoming
 * metadata is parsed and serialized again with its content unchanged; when no metadata is given,
 * the result carries null.
 */
#region

using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using System.Collections.Generic;
using System.Xml.Linq;

#endregion

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    public class DeclarationParametersUIMetadataService : IUIMetadataService
    {
        public static IList<string> DataXPaths { get { return new string[] { XPathExtensions.JoinWithRoot("DeclarationParameters"), }; } }

        public UIOperationResult GetUIMetadata(ExecuteUIOperationArgs args)
        {
            if (args.UIMetadata is not null)
            {
                return new UIOperationResult(args, ModifyUIMetadata(args), null);
            }

            return new UIOperationResult(args, null, null);
        }

        public DeclarationParametersUIMetadataService()
        {

        }

        private string ModifyUIMetadata(ExecuteUIOperationArgs args)
        {
            // XDocument.Parse throws on malformed XML. ToString indents the output and drops any
            // XML declaration.
            var xdoc = XDocument.Parse(args.UIMetadata);
            return xdoc.ToString();
        }
    }
}

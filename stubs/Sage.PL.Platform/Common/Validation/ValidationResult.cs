// Stand-in for the host's validation result (Sage.PL.Common.Interfaces.Validation): the errors and
// warnings it is given.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces.Validation
{
    public class ValidationResult
    {
        public List<string> Errors { get; } = new List<string>();

        public List<string> Warnings { get; } = new List<string>();

        public bool HasErrors => this.Errors.Count > 0;

        public bool HasWarings => this.Warnings.Count > 0;
    }
}

using DriveWorks.Specification;
using Titan.Rules.Execution;

namespace SWMemReleaseDW
{
    /// <summary>
    /// Task subclass whose Execute only copies its argument, so running it has no effect on the
    /// specification.
    /// </summary>
    public class MDctx : DriveWorks.Specification.Task
    {
        public SpecificationContext pCTX { get; }

        #region "Constructor"

        public MDctx()
        {

        }
        #endregion

        #region "Subroutines & Functions"
        /// <summary>
        /// pCTX has no setter and is never assigned here, so this always passes null to Execute.
        /// </summary>
        public void pExecute()
        {
            Execute(this.pCTX);
        }
        protected override void Execute(SpecificationContext ctx)
        {
            var ctx1 = ctx; // To avoid info: --> csharp(IDE0060): Remove unused parameter 'ctx' if it is not part of a shipped public API
        }

        #endregion
    }
}

/*
 * Keeps the company data's declaration list under a lock on the list object itself. The read
 * methods either return an Id-ordered snapshot or return the first match. Update replaces a
 * declaration by Id and then raises EDeclarationChanged after the lock is released, so handlers
 * run without holding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.Common;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Deklaracje z danych firmy; zapis zmienionej deklaracji ogłasza zmianę
    /// </summary>
    public class DeclarationsService : IDeclarationsService
    {
        private readonly CompanyData companyData;

        public DeclarationsService(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public event EventHandler<DeclarationChangedEventArgs> EDeclarationChanged;

        public List<DeclarationsCardIndexDTO> ReadDeclarations()
        {
            lock (this.companyData.Declarations)
            {
                // ToList makes the returned list a snapshot, taken under the lock, so later Update
                // calls do not change it; the items in it are still the stored instances.
                return this.companyData.Declarations.OrderBy(d => d.Id).ToList();
            }
        }

        public DeclarationsCardIndexDTO ReadDeclaration(int id)
        {
            lock (this.companyData.Declarations)
            {
                // Returns null when no declaration has the given id.
                return this.companyData.Declarations.FirstOrDefault(d => d.Id == id);
            }
        }

        public void Update(DeclarationsCardIndexDTO declaration, bool localChange)
        {
            lock (this.companyData.Declarations)
            {
                // Removing every declaration with the same Id before adding keeps at most one per
                // Id. An unknown Id is simply added, and the event still reports Editing.
                this.companyData.Declarations.RemoveAll(d => d.Id == declaration.Id);
                this.companyData.Declarations.Add(declaration);
            }

            this.EDeclarationChanged?.Invoke(this, new DeclarationChangedEventArgs(declaration.Id, DataChangeType.Editing, localChange));
        }
    }
}

/*
 * Models one editable row of the non-tax cost and profit accounts list, with change notification
 * for bound views. Every property setter goes through Set, which raises PropertyChanged only when
 * the value really changes. Validate first runs the shared static accountValidation callback and
 * only then reads ValidationFlag, so the flag must be current once that call returns. Equality and
 * hashing rest on the account number alone, so two rows with the same number count as one account
 * whatever their kind or balances.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Konto niestanowiące kosztu/przychodu podatkowego
    /// </summary>
    public class NonTaxAccountDTO : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Wywoływane przy sprawdzaniu wiersza: przelicza flagi wszystkich kont okna
        /// </summary>
        public static Action accountValidation;

        private string account;
        private string fullName;
        private int kind;
        private decimal debitBalance;
        private decimal creditBalance;
        private AccountValidationFlag validationFlag;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Account
        {
            get => this.account;
            set => this.Set(ref this.account, value);
        }

        public string FullName
        {
            get => this.fullName;
            set => this.Set(ref this.fullName, value);
        }

        /// <summary>
        /// Rodzaj (<see cref="AccountKind"/>)
        /// </summary>
        public int Kind
        {
            get => this.kind;
            set => this.Set(ref this.kind, value);
        }

        /// <summary>
        /// Computed from Kind with no backing field, so a change of Kind raises PropertyChanged for
        /// "Kind" only, not for this description. Any value other than cost or profit gives "Nie
        /// wybrano".
        /// </summary>
        public string KindDescription => this.Kind == (int)AccountKind.AccountKindCost ? "Koszty niepodatkowe" : this.Kind == (int)AccountKind.AccountKindProfit ? "Przychody niepodatkowe" : "Nie wybrano";

        /// <summary>
        /// Same mapping as KindDescription in short form. An unchosen kind gives an empty string.
        /// </summary>
        public string ShortKindDescription => this.Kind == (int)AccountKind.AccountKindCost ? "Koszt" : this.Kind == (int)AccountKind.AccountKindProfit ? "Przychód" : string.Empty;

        public decimal DebitBalance
        {
            get => this.debitBalance;
            set => this.Set(ref this.debitBalance, value);
        }

        public decimal CreditBalance
        {
            get => this.creditBalance;
            set => this.Set(ref this.creditBalance, value);
        }

        public AccountValidationFlag ValidationFlag
        {
            get => this.validationFlag;
            set => this.Set(ref this.validationFlag, value);
        }

        /// <summary>
        /// Sprawdzenie wiersza; wyjątek z opisem błędu blokującego zapis
        /// </summary>
        public void Validate()
        {
            // The callback is static and shared by all rows. If none is set, the flag keeps
            // whatever value was last assigned.
            accountValidation?.Invoke();
            // Any flag not named below passes without an exception.
            switch (this.ValidationFlag)
            {
                case AccountValidationFlag.AccountNoSettings:
                    throw new InvalidOperationException("Nie wskazano, czy konto jest kosztem czy przychodem.");
                case AccountValidationFlag.AccountNoSettingsId:
                    throw new InvalidOperationException("Konta nie ma w planie kont.");
                case AccountValidationFlag.AccountNotNeeded:
                    throw new InvalidOperationException("Na liście jest już konto nadrzędne.");
                case AccountValidationFlag.AccountProfitWithInvesting:
                    throw new InvalidOperationException("Konto zespołu 0 nie może być przychodem niepodatkowym.");
            }
        }

        public object Clone()
        {
            var clone = (NonTaxAccountDTO)this.MemberwiseClone();
            // MemberwiseClone also copies the event's delegate field. Clearing it stops listeners
            // of the original from being called when the copy changes.
            clone.PropertyChanged = null;
            return clone;
        }

        /// <summary>
        /// Konta są równe, gdy mają ten sam numer
        /// </summary>
        public override bool Equals(object obj) => obj is NonTaxAccountDTO other && other.Account == this.Account;

        /// <summary>
        /// A null account hashes to 0, which agrees with Equals, where two null accounts compare
        /// equal.
        /// </summary>
        public override int GetHashCode() => this.Account?.GetHashCode() ?? 0;

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The static object.Equals handles nulls and boxed values, so assigning Kind 1 over an
            // existing 1 raises nothing.
            if (!Equals(field, value))
            {
                field = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

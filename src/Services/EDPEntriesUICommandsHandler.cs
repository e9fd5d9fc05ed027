/*
 * Wires the EDP entries card index commands to their handlers. Register binds each routed command
 * once per process, at class level, for EDPEntriesCardIndexView. Each binding turns the command
 * parameter into a row id, checks it with its can-execute test and runs its action with the view
 * that raised it. Add, edit and copy all go through OpenEntry, which hands the entry to the card
 * index view model and to the entry window. Delete asks for confirmation first, then refreshes the
 * card index.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.App.Interfaces.DTO;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Commands;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.Views;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Obsługa poleceń kartoteki wpisów EDP (<see cref="EDPEntriesUICommands"/>): dodanie, edycja i kopia wpisu w oknie wpisu,
    /// usunięcie wpisu, wydruk listy i eksport różnic kursowych; polecenia wpisu dotyczą wiersza bieżącego kartoteki
    /// </summary>
    public class EDPEntriesUICommandsHandler
    {
        /// <summary>
        /// Static, so the guard spans all instances. The bindings keep the delegates of whichever
        /// instance registered first.
        /// </summary>
        private static bool registered;
        private readonly IContainerProvider container;
        private readonly IEDPEntriesRepository entriesRepository;
        private readonly IEDPEntriesService entriesService;
        private readonly IEDPEntriesExportUIService exportUIService;
        private readonly IShowMessage showMessage;
        private readonly IShellNavigator shellNavigator;

        public EDPEntriesUICommandsHandler(IContainerProvider container, IEDPEntriesRepository entriesRepository, IEDPEntriesService entriesService,
            IEDPEntriesExportUIService exportUIService, IShowMessage showMessage, IShellNavigator shellNavigator)
        {
            this.container = container;
            this.entriesRepository = entriesRepository;
            this.entriesService = entriesService;
            this.exportUIService = exportUIService;
            this.showMessage = showMessage;
            this.shellNavigator = shellNavigator;
        }

        /// <summary>
        /// Wiąże polecenia z oknami kartoteki wpisów EDP (raz na program)
        /// </summary>
        public void Register()
        {
            if (registered)
            {
                return;
            }

            registered = true;
            // Shared can-execute test: the row's entry must be readable. A parameter without an
            // int source gives id 0.
            Func<int, bool> exists = id => this.entriesRepository.ReadEntry(id) != null;
            // Adding ignores the row id, starts from a new DTO and is always enabled.
            Bind(EDPEntriesUICommands.AddNewRecord, (view, id) => this.OpenEntry(view, new EDPEntryCardIndexDTO()), id => true);
            Bind(EDPEntriesUICommands.EditDetails, (view, id) => this.OpenEntry(view, this.entriesRepository.ReadEntry(id)), exists);
            // Copy is enabled only for rows whose entry can be read, which Copy needs because it
            // works on the read result.
            Bind(EDPEntriesUICommands.CopyRecord, (view, id) => this.OpenEntry(view, this.Copy(id)), exists);
            // The cast requires the view's DataContext to be a CardIndexViewModel.
            Bind(EDPEntriesUICommands.DeleteRecord, (view, id) => this.Delete(id, (CardIndexViewModel)view.DataContext), exists);
            Bind(EDPEntriesUICommands.Export, (view, id) => this.exportUIService.ExportExchangeRateDifferencesForJpkKrPdToPDF(), id => true);
            // The cast to EDPEntriesCardIndexView holds because the bindings are registered for
            // that class only.
            Bind(EDPEntriesUICommands.PrintRecords, (view, id) => ((EDPEntriesCardIndexView)view).CardIndexControl.Grid.View.Print(), id => true);
        }

        /// <summary>
        /// Usuwa wpis, gdy użytkownik potwierdzi, i odświeża kartotekę
        /// </summary>
        public void Delete(int id, CardIndexViewModel cardIndex)
        {
            // Nothing is deleted or refreshed unless the answer is Yes.
            if (this.showMessage.ShowQuestion("Czy usunąć wpis EDP?") == MessageResult.Yes)
            {
                this.entriesService.Delete(id);
                cardIndex.OnQueryableDataChanged(true);
            }
        }

        /// <summary>
        /// Kopia wpisu do zapisu jako nowy wpis
        /// </summary>
        public EDPEntryCardIndexDTO Copy(int id)
        {
            // The JSON round trip builds a separate object graph, so editing the copy leaves the
            // object read from the repository untouched.
            var copy = JsonConvert.DeserializeObject<EDPEntryCardIndexDTO>(JsonConvert.SerializeObject(this.entriesRepository.ReadEntry(id)));
            // Id 0 marks the copy as new, and OpenEntry turns that into OpenNewEDPEntry = true.
            copy.Id = 0;
            return copy;
        }

        private static void Bind(RoutedUICommand command, Action<FrameworkElement, int> execute, Func<int, bool> canExecute)
        {
            // A class-level binding applies to every EDPEntriesCardIndexView, including views
            // created after this call.
            CommandManager.RegisterClassCommandBinding(typeof(EDPEntriesCardIndexView), new CommandBinding(command,
                (sender, e) => execute((FrameworkElement)sender, RowId(e.Parameter)),
                (sender, e) => e.CanExecute = canExecute(RowId(e.Parameter))));
        }

        /// <summary>
        /// Takes the first int among the parameter's Sources, so Sources ["x", 17, 20] gives 17.
        /// Another parameter type, or no int source, gives 0.
        /// </summary>
        private static int RowId(object parameter) => (parameter as CardIndexCommandParam)?.Sources.OfType<int>().FirstOrDefault() ?? 0;

        /// <summary>
        /// Wpis staje się kontekstem EDP kartoteki i otwiera się w oknie wpisu (Ctrl+S zapisuje wpis); po zamknięciu okna kartoteka się odświeża
        /// </summary>
        private void OpenEntry(FrameworkElement cardIndexView, EDPEntryCardIndexDTO entry)
        {
            var cardIndex = (EDPEntriesCardIndexViewModel)cardIndexView.DataContext;
            // The card index receives the entry and whether it is new before the entry window
            // opens.
            cardIndex.SetEDPContext(entry);
            cardIndex.OpenNewEDPEntry = entry.Id == 0;
            var view = this.container.Resolve<EditEDPEntryView>();
            view.ViewModel.SetEDPContext(entry);
            // Ctrl+S is bound on this window instance to its view model's save command.
            view.InputBindings.Add(new KeyBinding(view.ViewModel.SaveCommand, Key.S, ModifierKeys.Control));
            this.shellNavigator.ShowDialog(view, "Wpis EDP", WindowLayoutType.Optimal);
            // Runs after ShowDialog returns, whether the entry was saved or not.
            cardIndex.OnQueryableDataChanged(true);
        }
    }
}

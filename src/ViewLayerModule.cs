using System;
using System.IO;
using Prism.Ioc;
using Prism.Modularity;
using Sage.PL.FK.Api.BusinessLayer.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Manager;

namespace Sage.PL.FK.Api.ViewLayer
{
    /// <summary>
    /// Moduł warstwy widoku FK: rejestruje w kontenerze hosta klasy warstwy widoku i implementacje FK
    /// </summary>
    public class ViewLayerModule : IModule
    {
        /// <summary>
        /// Nazwa pliku danych firmy, kopiowanego obok biblioteki
        /// </summary>
        public const string CompanyDataFileName = "CompanyData.json";

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // CodeBase, a nie Location: przy kopii w tle (shadow copy) plik danych zostaje obok oryginału biblioteki
            string dataPath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ViewLayerModule).Assembly.CodeBase).LocalPath), CompanyDataFileName);
            containerRegistry.RegisterInstance(CompanyData.Load(dataPath));

            // FK: repozytoria i usługi
            containerRegistry.RegisterSingleton<IPeriodRepository, PeriodRepository>();
            containerRegistry.RegisterSingleton<ICurrencyRepository, CurrencyRepository>();
            containerRegistry.RegisterSingleton<IDateProvider, DateProvider>();
            containerRegistry.RegisterSingleton<IQuarterOfTheYearService, QuarterOfTheYearService>();
            containerRegistry.RegisterSingleton<IAccountingRecordsCardIndexSettingsRepository, AccountingRecordsCardIndexSettingsRepository>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversCardIndexRepository, AccountingTurnoversCardIndexRepository>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversPerMonthCardIndexSettingsRepository, AccountingTurnoversPerMonthCardIndexSettingsRepository>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository, AccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository>();
            containerRegistry.Register<IAccountingTurnoverFunctionParameters, AccountingTurnoverFunctionParameters>();
            containerRegistry.Register<IAccountingTurnoversPerMonthFunctionParameters, AccountingTurnoversPerMonthFunctionParameters>();
            containerRegistry.Register<IAccountingTurnoversLastAnalyticalLevelFunctionParameters, AccountingTurnoversLastAnalyticalLevelFunctionParameters>();

            // Menadżery filtrów: jeden na moduł, przechowują parametry wszystkich okien
            containerRegistry.RegisterSingleton<IAccountingRecordsCardIndexFilterManager, AccountingRecordsCardIndexFilterManager>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversCardIndexFilterManager, AccountingTurnoversCardIndexFilterManager>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager, AccountingTurnoversLastAnalyticalLevelFilterManager>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversPerMonthCardIndexFilterManager, AccountingTurnoversPerMonthCardIndexFilterManager>();
            containerRegistry.RegisterSingleton<IDeclarationsCardIndexFilterManager, DeclarationsCardIndexFilterManager>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}

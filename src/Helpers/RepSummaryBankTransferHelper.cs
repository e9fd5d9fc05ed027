/*
 * Builds a bank transfer summary report from verification rows and shows it either in the report
 * designer or in a preview window. Both entry points go through Create, which loads the report
 * layout embedded in the assembly and binds it to report rows mapped from the selected input items
 * and numbered per contractor. Before the preview is shown, the company name, address, tax number
 * and a print stamp are written into named header and footer labels, using the company data
 * service and application info passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;
using Sage.PL.App.Interfaces;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Providers;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    public class RepSummaryBankTransferHelper : IRepSummaryBankTransferHelper
    {
        private ICompanyDataService _companyDataService;
        private IApplicationInfo _applicationInfo;

        public RepSummaryBankTransferHelper(ICompanyDataService companyDataService, IApplicationInfo applicationInfo)
        {
            _companyDataService = companyDataService;
            _applicationInfo = applicationInfo;
        }


        /// <summary>
        /// Returns null instead of throwing when loading the layout or mapping the data throws, so
        /// callers must check for null before using the report.
        /// </summary>
        private XtraReport Create(IList<WhiteListAccountsVerificationData2> dataIncome, string bankAccount,string bankName,DateTime transferDate)
        {
            XtraReport report = new XtraReport();
            try
            {
                using (Stream strm = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("Sage.PL.FK.Api.ViewLayer.Reports.RepSummaryBankTransfer.repx"))
                {
                    var rep = MapReportData(dataIncome,bankAccount,bankName,transferDate);
                    report.LoadLayout(strm);
                    report.DataSource = rep;
                }
            }
            catch
            {
                report = null;
            }

            return report;
        }

        private List<RepSummaryBankTransferData> MapReportData(IList<WhiteListAccountsVerificationData2> dataIncome, string bankAccount,
            string bankName,DateTime transferDate)
        {
            var reportData = new List<RepSummaryBankTransferData>();
            
            // Only items with IsSelected set reach the report, so an empty or fully unselected
            // input gives an empty data source.
            foreach (WhiteListAccountsVerificationData2 item in dataIncome)
            {
                if (item.IsSelected)
                {
                    
                    var rep = new RepSummaryBankTransferData();
                    rep.ContractorNumber = item.ContractorPosition.ToString();
                    rep.ContractorName = item.ContractorName;
                    rep.BankAccount = item.AccountNumber;
                    rep.DocumentNumber = item.DocumentNumber;
                    rep.Amount = (decimal)item.AmountOfTransaction;
                    rep.VATAmount = (decimal)item.AmountOfVatTax;
                    rep.SourceBankAccount = bankAccount;
                    rep.BankTransferDate = transferDate;
                    rep.BankName = bankName;
                    
                    reportData.Add(rep);
                    
                }
            }

            // The numbers must be assigned before sorting. OrderBy is stable, so sorting on the
            // number groups each contractor's rows together and keeps the contractors in order of
            // first appearance. For example, contractors A, B, A get 1, 2, 1 and come out as A, A,
            // B.
            AddRowNumber(reportData);
            return reportData.OrderBy(t => t.NoBankTransfer).ToList();
        }

        private void AddRowNumber(List<RepSummaryBankTransferData> rep)
        {
            // Groups rows by contractor name in order of first appearance, and every row in a
            // group gets the same number. The number therefore counts contractors, not rows.
            int i = 1;
            foreach (var v in rep.GroupBy(t=>t.ContractorName))
            {
                foreach (var value in v)
                {
                    value.NoBankTransfer = i;
                }

                i += 1;
            }
        }
        
        public void EditReport(IList<WhiteListAccountsVerificationData2> dataIncome, string bankAccount,string bankName, DateTime transferDate)
        {
            var report = Create(dataIncome,bankAccount,bankName,transferDate);
            if (report != null)
            {
                var reportDesignTool = new ReportDesignTool(report);
                reportDesignTool.ShowDesignerDialog();
            }
        }

        public void PreviewReport(IList<WhiteListAccountsVerificationData2> dataIncome, string bankAccount,string bankName, DateTime transferDate)
        {
            var previewWindow = new DevExpress.Xpf.Printing.DocumentPreviewWindow();
            // The window is shown even when Create returns null, and in that case no document is
            // assigned to it.
            var report = Create(dataIncome,bankAccount,bankName,transferDate);
            if (report != null)
            {
                FillHeaderAndFooter(report);
                previewWindow.PreviewControl.DocumentSource = report;
                report.CreateDocument();
            }

            previewWindow.Show();
        }
        
        private void FillHeaderAndFooter(XtraReport report)
        {
            var companyData = _companyDataService.GetCompanyData();
            SetLabelValue(report, BandKind.ReportHeader, "lblCompanyName",companyData.Name);
            // The address parts are joined with single spaces in this order: post code, city,
            // street, house number, apartment number.
            SetLabelValue(report, BandKind.ReportHeader, "lblCompanyAdress",companyData.Address.PostCode + " " + companyData.Address.City + " " + companyData.Address.Street + " " + companyData.Address.HouseNo + " " + companyData.Address.ApartmentNo);
            SetLabelValue(report, BandKind.ReportHeader, "lblCompanyNIP","NIP: "+companyData.Nip);  
            SetLabelValue(report, BandKind.PageFooter, "lblCrrentuDateAndApplication","Druk: " + DateTime.Now.ToShortDateString() + " " + _applicationInfo.ProductNameWithLineAndCompanyAndVersion);
        }
        
        private void SetLabelValue(XtraReport report, BandKind band, string labelName, string labelText)
        {
            // When the named control is not an XRLabel, the cast gives null and the report is left
            // unchanged.
            var lblControl = report.Bands[band].Controls[labelName] as XRLabel;
            if (lblControl != null)
                lblControl.Text = labelText;
        }
    }
}

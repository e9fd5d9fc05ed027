// Stand-in for the host platform's metadata popups (Sage.PL.Common.Metadata.API): no window is
// shown; a popup answers with the button and data its caller (a test, the example host) set.
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.DTO
{
    using Sage.PL.Common.Metadata.API.Services;

    /// <summary>
    /// What a popup form shows: its metadata, initial data, operations and buttons.
    /// </summary>
    public class PopupServiceArgs
    {
        public string DataMetadata { get; set; }

        public string UiMetadata { get; set; }

        public string InitialData { get; set; }

        public IDataOperationsService DataOperationsService { get; set; }

        public PossibleResults PossibleButtons { get; set; }

        public bool DisableUIMetadataCache { get; set; }
    }

    /// <summary>
    /// How a popup's window looks.
    /// </summary>
    public class PopupServicePresentationArgs
    {
        public string Title { get; set; }

        public string Name { get; set; }

        public WindowLayoutType LayoutType { get; set; }

        public WindowType WindowType { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool IsSingleInstanceWindow { get; set; }
    }

    /// <summary>
    /// The button the user closed the popup with and the form's data then.
    /// </summary>
    public class PopupServiceResult
    {
        public MessageResult OperationResult { get; set; }

        public string ResultData { get; set; }
    }
}

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IPopupUIService
    {
        PopupServiceResult Show(string name, PopupServicePresentationArgs presentationArgs, PopupServiceArgs args);

        PopupServiceResult Show(PopupServiceArgs args, PopupServicePresentationArgs presentationArgs);
    }

    /// <summary>
    /// Keeps the last popup it was given and answers it with <see cref="Answer"/>; the data is <see cref="AnswerData"/>,
    /// or the popup's initial data when none is set.
    /// </summary>
    public class PopupUIService : IPopupUIService
    {
        public MessageResult Answer { get; set; } = MessageResult.Cancel;

        public string AnswerData { get; set; }

        public PopupServiceArgs LastArgs { get; private set; }

        public PopupServiceResult Show(string name, PopupServicePresentationArgs presentationArgs, PopupServiceArgs args)
        {
            this.LastArgs = args;
            return new PopupServiceResult { OperationResult = this.Answer, ResultData = this.AnswerData ?? args.InitialData };
        }

        public PopupServiceResult Show(PopupServiceArgs args, PopupServicePresentationArgs presentationArgs) => this.Show(presentationArgs.Name, presentationArgs, args);
    }
}

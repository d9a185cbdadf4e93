// Stand-in for the Syncfusion Blazor component suite (Inputs: uploader, speech to text), written from this repo's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>
    /// RemoveUrl, removeDirectly, postRawFile, args and customFormData are all ignored: this stub
    /// only drops the files from its list and raises Success. The Syncfusion uploader sends the
    /// removal to RemoveUrl when one is set.
    /// </summary>
    public class FileInfo
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public double Size { get; set; }
        public string Type { get; set; } = "";
        public string Status { get; set; } = "";
        public string MimeContentType { get; set; } = "";
        public string? FileSource { get; set; }
    }

    public class UploadFiles { public FileInfo FileInfo { get; set; } = new FileInfo(); public IBrowserFile? File { get; set; } }

    public class BeforeUploadEventArgs
    {
        public bool Cancel { get; set; }
        public List<FileInfo>? FilesData { get; set; }
        public List<object>? CustomFormData { get; set; }
        public bool WithCredentials { get; set; }
        public List<object>? CurrentRequest { get; set; }
    }

    public class SelectedEventArgs { public bool Cancel { get; set; } public List<FileInfo> FilesData { get; set; } = new List<FileInfo>(); }
    public class SuccessEventArgs { public FileInfo File { get; set; } = new FileInfo(); public string Operation { get; set; } = ""; }
    public class FailureEventArgs { public FileInfo File { get; set; } = new FileInfo(); public string Operation { get; set; } = ""; }
    public class RemovingEventArgs { public bool Cancel { get; set; } public List<FileInfo> FilesData { get; set; } = new List<FileInfo>(); }
    public class UploadChangeEventArgs { public List<UploadFiles> Files { get; set; } = new List<UploadFiles>(); }
    public class UploadingEventArgs { }
    public class ProgressEventArgs { public FileInfo File { get; set; } = new FileInfo(); public double Loaded { get; set; } public double Total { get; set; } }

    public class UploaderEvents : ComponentBase
    {
        [CascadingParameter] private SfUploader? Uploader { get; set; }
        [Parameter] public EventCallback<SelectedEventArgs> FileSelected { get; set; }
        [Parameter] public EventCallback<BeforeUploadEventArgs> BeforeUpload { get; set; }
        [Parameter] public EventCallback<SuccessEventArgs> Success { get; set; }
        [Parameter] public EventCallback<FailureEventArgs> OnFailure { get; set; }
        [Parameter] public EventCallback<RemovingEventArgs> OnRemove { get; set; }
        [Parameter] public EventCallback<ProgressEventArgs> Progressing { get; set; }
        [Parameter] public EventCallback<UploadChangeEventArgs> ValueChange { get; set; }

        protected override void OnParametersSet() { if (Uploader != null) Uploader.Events = this; }
    }

    public class UploaderAsyncSettings : ComponentBase
    {
        [CascadingParameter] private SfUploader? Uploader { get; set; }
        [Parameter] public string? SaveUrl { get; set; }
        [Parameter] public string? RemoveUrl { get; set; }

        protected override void OnParametersSet() { if (Uploader != null) Uploader.AsyncSettings = this; }
    }

    /// <summary>Selects files with a file input; an upload completes locally (no request is sent to SaveUrl).</summary>
    public class SfUploader : ComponentBase
    {
        private readonly List<FileInfo> files = new List<FileInfo>();
        internal UploaderEvents? Events;
        internal UploaderAsyncSettings? AsyncSettings;
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? AllowedExtensions { get; set; }
        [Parameter] public double MaxFileSize { get; set; } = 30000000;
        [Parameter] public bool AllowMultiple { get; set; } = true;
        [Parameter] public bool ShowProgressBar { get; set; } = true;
        [Parameter] public string? DropArea { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        private async Task OnChange(InputFileChangeEventArgs e)
        {
            var allowed = (AllowedExtensions ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var list = e.GetMultipleFiles(AllowMultiple ? 1000 : 1).Select(f =>
            {
                var ext = Path.GetExtension(f.Name);
                var status = allowed.Length > 0 && !allowed.Contains(ext, StringComparer.OrdinalIgnoreCase) ? "File type is not allowed"
                    : f.Size > MaxFileSize ? "File size is too large" : "Ready to upload";
                return (Info: new FileInfo { Id = SfBaseUtils.GenerateID("file"), Name = f.Name, Size = f.Size, Type = ext.TrimStart('.'), MimeContentType = f.ContentType, Status = status }, File: f);
            }).ToList();
            var selected = new SelectedEventArgs { FilesData = list.Select(x => x.Info).ToList() };
            if (Events != null) await Events.FileSelected.InvokeAsync(selected);
            if (selected.Cancel) return;
            files.AddRange(selected.FilesData);
            if (Events != null) await Events.ValueChange.InvokeAsync(new UploadChangeEventArgs { Files = list.Select(x => new UploadFiles { FileInfo = x.Info, File = x.File }).ToList() });
            await UploadAsync(selected.FilesData.ToArray());
        }

        /// <summary>
        /// The custom argument is ignored. Progressing is raised once per file, with Loaded already
        /// equal to Total, rather than while a request runs.
        /// </summary>
        public async Task UploadAsync(FileInfo[]? fileData = null, bool? custom = null)
        {
            foreach (var f in fileData ?? files.ToArray())
            {
                if (f.Status != "Ready to upload") continue;
                var before = new BeforeUploadEventArgs { FilesData = new List<FileInfo> { f } };
                if (Events != null) await Events.BeforeUpload.InvokeAsync(before);
                if (before.Cancel) continue;
                if (Events != null) await Events.Progressing.InvokeAsync(new ProgressEventArgs { File = f, Loaded = f.Size, Total = f.Size });
                f.Status = "File uploaded successfully";
                if (Events != null) await Events.Success.InvokeAsync(new SuccessEventArgs { File = f, Operation = "upload" });
            }
        }

        public async Task RemoveAsync(FileInfo[]? fileData = null, bool? removeDirectly = null, bool? postRawFile = null, object? args = null, object? customFormData = null)
        {
            var removing = new RemovingEventArgs { FilesData = (fileData ?? files.ToArray()).ToList() };
            if (Events != null) await Events.OnRemove.InvokeAsync(removing);
            if (removing.Cancel) return;
            foreach (var f in removing.FilesData)
            {
                files.RemoveAll(x => x.Id == f.Id);
                if (Events != null) await Events.Success.InvokeAsync(new SuccessEventArgs { File = f, Operation = "remove" });
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", Sf.Css("e-upload e-control-wrapper", CssClass));
            b.OpenComponent<CascadingValue<SfUploader>>(2);
            b.AddComponentParameter(3, "Value", this);
            b.AddComponentParameter(4, "IsFixed", true);
            b.AddComponentParameter(5, "ChildContent", ChildContent);
            b.CloseComponent();
            b.OpenComponent<InputFile>(6);
            var attrs = new Dictionary<string, object>(Attributes ?? new Dictionary<string, object>());
            if (ID != null) attrs["id"] = ID;
            if (AllowMultiple) attrs["multiple"] = true;
            if (!string.IsNullOrEmpty(AllowedExtensions)) attrs["accept"] = AllowedExtensions;
            b.AddComponentParameter(7, "AdditionalAttributes", attrs);
            b.AddComponentParameter(11, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnChange));
            b.CloseComponent();
            b.CloseElement();
        }
    }

    public enum SpeechToTextState { Inactive, Listening, Stopped }

    public class SpeechRecognitionStartedEventArgs { public SpeechToTextState State { get; set; } }
    public class SpeechRecognitionStoppedEventArgs { public SpeechToTextState State { get; set; } }
    public class SpeechRecognitionErrorEventArgs { public string? Error { get; set; } }
    public class TranscriptChangeEventArgs { public string Transcript { get; set; } = ""; public bool IsInterimResult { get; set; } }

    /// <summary>A listen/stop button; no recognition engine is attached, so no transcript is produced.</summary>
    public class SfSpeechToText : ComponentBase
    {
        [Parameter] public string? Language { get; set; }
        [Parameter] public SpeechToTextState ListeningState { get; set; }
        [Parameter] public bool AllowInterimResults { get; set; } = true;
        [Parameter] public bool ShowTooltip { get; set; } = true;
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? Transcript { get; set; }
        [Parameter] public EventCallback<string> TranscriptChanged { get; set; }
        [Parameter] public EventCallback<TranscriptChangeEventArgs> TranscriptChanging { get; set; }
        [Parameter] public EventCallback<SpeechRecognitionStartedEventArgs> SpeechRecognitionStarted { get; set; }
        [Parameter] public EventCallback<SpeechRecognitionStoppedEventArgs> SpeechRecognitionStopped { get; set; }
        [Parameter] public EventCallback<SpeechRecognitionErrorEventArgs> SpeechRecognitionError { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        public async Task StartListeningAsync()
        {
            ListeningState = SpeechToTextState.Listening;
            await SpeechRecognitionStarted.InvokeAsync(new SpeechRecognitionStartedEventArgs { State = ListeningState });
        }

        public async Task StopListeningAsync()
        {
            if (ListeningState != SpeechToTextState.Listening) return;
            ListeningState = SpeechToTextState.Stopped;
            await SpeechRecognitionStopped.InvokeAsync(new SpeechRecognitionStoppedEventArgs { State = ListeningState });
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var listening = ListeningState == SpeechToTextState.Listening;
            Sf.Button(b, this, null, Sf.Css("e-speech-to-text", listening ? "e-listening-state" : null, CssClass), false,
                listening ? "e-icons e-listen-stop" : "e-icons e-listen-icon", null, null, _ => listening ? StopListeningAsync() : StartListeningAsync(), Attributes);
        }
    }
}

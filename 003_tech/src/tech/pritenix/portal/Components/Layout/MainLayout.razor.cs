using System.Collections.Concurrent;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Sentry;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
#if WINDOWS
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation.Metadata;
using Windows.Storage.Pickers;
#endif

namespace tech.pritenix.portal.Components.Layout;

public partial class MainLayout : LayoutComponentBase, IDisposable
{
  private SfToast? sfMainToast;
  private bool _toastPumpRunning;
  private bool _isDisposed;
  private const int MaxPendingToasts = 3;

  private SfDialog? AppDataReadyDialog;
  private SfDialog? AppUpdateRequired;
  private Func<Task>? confirmAction;
  private const int DeveloperMenuRequiredTapCount = 7;
  private DateTimeOffset _versionTapWindowStartedAt;

  private DotNetObjectReference<object>? _dotRef;
  private IJSObjectReference? _escHook;

  private SfTreeView<NavNode>? _leftTree;

  private bool _suspendTreeEvents;
  private string _lastLinksStamp = "";
  private string _lastNavUrl = "";
}

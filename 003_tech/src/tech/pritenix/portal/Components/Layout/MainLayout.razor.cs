using System.Collections.Concurrent;
using System.Security.Cryptography;
using tech.pritenix.portal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Welrovel.SDK.Models.UserData;
using Sentry;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
using ToastType = tech.pritenix.portal.Models.ToastType;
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
  private bool isConfirmationDialogVisible;
  private Func<Task>? confirmAction;
  private const int DeveloperMenuRequiredTapCount = 7;
  private bool _developerToolsDialogVisible;
  private bool _isResettingDismissedInfoNotes;
  private int _versionTapCount;
  private DateTimeOffset _versionTapWindowStartedAt;
  private bool _mobileMenuOpen;
  private bool _isInternalNavigationPending;

  private DotNetObjectReference<object>? _dotRef;
  private IJSObjectReference? _escHook;

  private SfTreeView<NavNode>? _leftTree;

  private bool _suspendTreeEvents;
  private string _lastLinksStamp = "";
  private string _lastNavUrl = "";
}

/*
 * A timer that fires immediately and then every 10 seconds. Each tick increments IncrementalData
 * and waits for the app-ready state. On the first ready tick after a not-ready period it raises
 * Invoke_Change once.
 */
using PRITENIX.DATA;

namespace tech.pritenix.portal;

public class TimerService : IDisposable
{
	private Timer? _timer;
	private readonly GlobalData _globalData;
	private int Counter = 0;
	bool signalOnce = false;
	int CounterMAx = 5;
	public TimerService(GlobalData globalData)
	{
		_globalData = globalData;
	}
	public void Start()
	{
		_timer = new Timer(IncrementCount, null, 0, 10000);
	}
	private void IncrementCount(object? state)
	{
		_globalData.IncrementalData++;
		if(_globalData.FULL_APP_READY_Keys_data == true && _globalData.UPDATE_DIALOG_VISIBLE == false)
		{
			if(signalOnce)
			{
				_globalData.Invoke_Change();
				signalOnce = false;
			}
			Counter = 0;

		}
		else
		{
			signalOnce = true;
			Counter++;
			// Reinitialization first runs when Counter reaches 6. The limit then grows 5, 15, 25
			// and so on up to 205, and Counter is reset only on ready ticks.
			if (Counter > CounterMAx)
			{
				_globalData.InitializeAsync_GlobalData("company-info/");
				if (CounterMAx < 200) CounterMAx += 10;

			}
		}
	}
	public void Dispose()
	{
		_timer?.Dispose();
	}
}

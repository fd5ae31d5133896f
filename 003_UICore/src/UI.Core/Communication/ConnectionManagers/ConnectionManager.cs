/*
 * Drives a device over one ILink (serial port or Bluetooth) by writing commands and reading their
 * replies, turning each exchange into a Result. Text commands are read back as plain responses and
 * checked for expected markers. Advanced commands come from _commandFactory and are read through
 * AdvancedReadInternal, which matches response ids and checks validity. Many public operations
 * wait on the shared _semaphore before touching Link and release it in a finally block, so
 * exchanges on the link are taken one after another. Several flows are multi-step: an Ack
 * announces how many extra packets follow, records are pulled in a loop, and files are uploaded in
 * numbered chunks.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;
using Teltonika.Firmware;
using UI.Core.Communication.Commands;
using UI.Core.Communication.Commands.AdvancedCommands;
using UI.Core.Communication.Commands.KeywordCommands;
using UI.Core.Communication.Commands.StoreConfiguration;
using UI.Core.Communication.DeviceExceptionalFeatures;
using UI.Core.Communication.Events.CertificateUpload;
using UI.Core.Communication.Events.FileDownload;
using UI.Core.Communication.Interfaces;
using UI.Core.Communication.Models;
using UI.Core.Communication.Models.FileManagement;
using UI.Core.Communication.Responses;
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Communication.Responses.AdvancedResponses.Parsers;
using UI.Core.Conventions;
using UI.Core.EventMessenger;
using UI.Core.Helpers;
using UI.Core.Helpers.Enums;
using UI.Core.Helpers.Enums.AdvancedCommand;
using UI.Core.Helpers.Enums.FileManagement;
using UI.Core.Helpers.Extensions;
using UI.Core.Helpers.Writers;
using UI.Core.Communication.ResponseHandlers;
using UI.Core.Communication.Commands.BluetoothControlCommands;
using SerialPortWrapper;

namespace UI.Core.Communication.ConnectionManagers
{
	/// <summary>
	/// Owns one ILink plus a default read Timeout in milliseconds, both fixed at construction. It
	/// also keeps one CommandFactory whose protocol settings can be updated at run time, and one
	/// semaphore that guards the link. Instances are made only through CreateSerial or
	/// CreateBlueTooth, because the constructor is private.
	/// </summary>
	public sealed class ConnectionManager : IConnectionManager
	{
		#region fields
		/// <summary>
		/// Timeout in milliseconds for reading records over a serial port. It is also used as the
		/// default Timeout of Bluetooth managers, for the store step in ResetToDefault, and for BLE
		/// scans, BLE service reads and re-requesting a dump chunk.
		/// </summary>
		private const int SerialPortReadRecordsTimeout = 30000;
		/// <summary>
		/// Timeout in milliseconds for reading records over Bluetooth. GetLvCanProgramNumbers also
		/// uses it as the overall limit for its polling loop.
		/// </summary>
		private const int BlueToothReadRecordsTimeout = 60000;
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Builds every AdvancedCommand used here. UpdateProtocolVersion and
		/// UpdateStatusProtocolFeatures change this shared instance, so they affect all commands
		/// created after the call.
		/// </summary>
		private readonly CommandFactory _commandFactory = new CommandFactory();
		/// <summary>
		/// Guards use of Link. Each guarded method releases it in a finally block. The
		/// ExecuteAdvancedCommand* helpers and ExecuteAdvancedCommandWithResponse take it
		/// themselves, so the public methods that call them do not wait on it first.
		/// </summary>
		private readonly AsyncSemaphore _semaphore = new AsyncSemaphore();
		#endregion

		#region constructors

		/// <summary>
		/// Serial managers wait 10000 ms by default for each reply.
		/// </summary>
		public static ConnectionManager CreateSerial() 
			=> new ConnectionManager(SerialPortWrapper.Link.SerialPort(), 10000);

		/// <summary>
		/// Bluetooth managers use SerialPortReadRecordsTimeout, so they wait 30000 ms by default
		/// for each reply.
		/// </summary>
		public static ConnectionManager CreateBlueTooth() 
			=> new ConnectionManager(SerialPortWrapper.Link.BlueTooth(), SerialPortReadRecordsTimeout);
		#endregion

		#region properties

		/// <summary>
		/// Resolved from ResourceLocator when the instance is created. It has a setter, so the
		/// handler used by GetLogInIds can be replaced.
		/// </summary>
		public ILogInListResponseHandler LogInListResponseHandler { get; set; } = ResourceLocator.GetInstance<ILogInListResponseHandler>();

		public ILink Link { get; }

		/// <summary>
		/// Default reply timeout in milliseconds. AdvancedReadInternal uses it whenever a command
		/// has no positive TimeoutOverride.
		/// </summary>
		public int Timeout { get; }

		#endregion

		#region private_constructors

		private ConnectionManager(ILink link, int timeout)
		{
			Link = link;
			Timeout = timeout;
		}

		/// <summary>
		/// Handshake that runs after Link.OpenAsync. It writes the connect command and reads until
		/// the same "&lt;CFG_CONNECT&gt;\r" text is seen, bounded by Timeout. A reply that does not
		/// contain that text turns into a failure, so Connect can close the link.
		/// </summary>
		private async Task<Result> InternalConnect(CancellationToken cancellationToken)
		{
			var result = await Link
				.WriteAsync(ConnectCommand.Default, cancellationToken)
				.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, Encoding.ASCII.GetBytes("<CFG_CONNECT>\r")), Timeout, "Connect command timeout", cancellationToken).ToResult("Failed to get connect response"))
				.Ensure((Response response) => response.Text.Contains("<CFG_CONNECT>\r"), "While connecting to device, response to 'cfg_connect' was unexpected").ConfigureAwait(false);

			return result;
		}
		#endregion

		#region public_methods

		/// <summary>
		/// Public entry point that holds the semaphore around GetDeviceInfoInternal. The wait
		/// itself gets no token, so cancellation only applies once the semaphore is held.
		/// </summary>
		public async Task<Result<DeviceInfo>> GetDeviceInfo(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				return await GetDeviceInfoInternal(cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Expects the link to be open already. It writes the info command, reads one reply bounded
		/// by Timeout and parses it through the static GetDeviceInfo. An empty read becomes "Not
		/// connected" and a failed parse becomes "Failed to get info".
		/// </summary>
		private Task<Result<DeviceInfo>> GetDeviceInfoInternal(CancellationToken cancellationToken)
		{
			return Link
					.WriteAsync(InfoCommand.Default, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token), Timeout, "Info command timed out", cancellationToken).ToResult("Not connected"))
					.OnSuccess((Response infoResponse) => GetDeviceInfo(infoResponse).ToResult("Failed to get info"));
		}

		/// <summary>
		/// Probes a port that is not connected yet. It holds the semaphore and delegates to
		/// GetDeviceInfoFromPortInternal, which opens and closes the link on its own.
		/// </summary>
		public async Task<Result<DeviceInfo>> GetDeviceInfoFromPort(string target, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				return await GetDeviceInfoFromPortInternal(target, cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Reads a text reply to UartBootModeStatusCommand and takes the status value from a fixed
		/// position in it. Any failure is logged and returned as a failed Result.
		/// </summary>
		public async Task<Result<UartBootModeStatusType>> GetUartBootModeStatus(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try
			{
				var command = UartBootModeStatusCommand.Default;
				Result<Response> result = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to get uart boot mode status"));

				if (result.IsFailure)
				{
					Log.Error(result.Error);
					return Result.Fail<UartBootModeStatusType>(result.Error);
				}
				// The reply must be at least as long as the prefix plus the value. For example,
				// with a 10-character ResponseBase and ValueLength 1, the text needs 11 or more
				// characters before Substring is called, because Substring would otherwise throw.
				if (result.Value.Text.Length < (command.ResponseBase.Length + command.ValueLength))
				{
					Log.Error("Invalid uart boot mode status response received " + result.Value.Text);
					return Result.Fail<UartBootModeStatusType>("Invalid uart boot mode status response received " + result.Value.Text);
				}
				// The characters right after ResponseBase are parsed as an enum name.
				// Enum.TryParse also accepts numeric strings, including numbers that are not
				// defined members.
				if (!Enum.TryParse(result.Value.Text.Substring(command.ResponseBase.Length, command.ValueLength), out UartBootModeStatusType status))
				{
					Log.Error("Invalid uart boot mode status response received " + result.Value.Text);
					return Result.Fail<UartBootModeStatusType>("Invalid uart boot mode status response received " + result.Value.Text);
				}
				return Result.Ok(status);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Opens the target, turns device logging off and reads the reply to that. It then queries
		/// info, turns logging back on, and reads the BlueNRG version only if the info reports that
		/// feature. The link is closed before returning on every path after the busy check.
		/// </summary>
		private async Task<Result<DeviceInfo>> GetDeviceInfoFromPortInternal(string target, CancellationToken cancellationToken)
		{
			// A link that is already created is treated as in use by a live connection, so the
			// probe fails without opening, writing or closing anything.
			if (Link.LinkCreated)
			{
				return Result.Fail<DeviceInfo>($"Tried to get info from {target}, but link is already busy");
			}

			Log.Debug($"Connecting to {target}");
			// Each OnSuccess step runs only if the one before it succeeded. A failed open,
			// log-disable write, read or info query therefore goes straight to the result that is
			// returned.
			var deviceInfo = await Link.OpenAsync(target, cancellationToken)
				.OnSuccess(() => Link.WriteAsync(DisableLogCommand.Default, cancellationToken))
				.OnSuccess(() => ResultTimeoutExtension
				.ExecuteWithTimeout(token => Link.ReadAsync(token), Timeout, "Log disable timeout", cancellationToken).ToResult("Not connected"))
				.OnSuccess(_ => GetDeviceInfoInternal(cancellationToken))
				.ConfigureAwait(false);

			// Logging is turned back on only when the info query succeeded. The result of that
			// write is not checked.
			if (deviceInfo.IsSuccess)
			{
				await Link
					.WriteAsync(EnableLogCommand.Default, cancellationToken)
					.ConfigureAwait(false);

				// The asset query has its own fixed 10000 ms timeout. If it fails,
				// BlueFirmwareVersion is simply left unset and the device info is still returned
				// as a success.
				if (deviceInfo.Value.FwHwFeatures.HasFeature((int)FwHwFeatures.BlueNrgSupported))
				{
					var blueNrgInfo = await Link
						.WriteAsync(AssetInfoCommand.Default, cancellationToken)
						.OnSuccess(() => ResultTimeoutExtension
						.ExecuteWithTimeout(token => Link.ReadAsync(token), 10000, "Asset command timed out", cancellationToken).ToResult("Not connected"))
						.OnSuccess((Response infoResponse) => GetBlueNrgInfo(infoResponse).ToResult("Failed to get asset info"));

					if (blueNrgInfo.IsSuccess)
					{
						deviceInfo.Value.BlueFirmwareVersion = blueNrgInfo.Value;
					}
				}
			}

			// Closes the link whether the probe succeeded or not, so the port is free for a later
			// Connect.
			Link.Close();

			Log.Debug($"Finished with {target}");
			return deviceInfo;
		}

		/// <summary>
		/// Waits for the semaphore and hands it to a LinkGuard together with Link. This method
		/// never releases it; the semaphore stays held until the guard lets it go, and every other
		/// guarded method here waits until then.
		/// </summary>
		public async Task<LinkGuard> LockAsync(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			return new LinkGuard(_semaphore, Link);
		}

		/// <summary>
		/// Opens the target and then runs the CFG_CONNECT handshake while holding the semaphore. On
		/// success the link stays open for later commands.
		/// </summary>
		public async Task<Result> Connect(string target, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var result = await Link.OpenAsync(target, cancellationToken).ConfigureAwait(false);
				if (result.IsFailure)
				{
					// Closing on a failed open leaves the link free, so that LinkCreated no longer
					// blocks a later probe or connect.
					Link.Close();
					Log.Error(result.Error);
					return result;
				}

				// A link that opened but failed the handshake is closed too, so callers never get
				// a half-connected link.
				var connectResult = await InternalConnect(cancellationToken).ConfigureAwait(false);
				if (!connectResult.IsSuccess)
				{
					Link.Close();
					Log.Error(connectResult.Error);
					return connectResult;
				}

				return Result.Ok();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends the disconnect command and closes the link in OnBoth, so the link is closed even
		/// when the write fails. The write Result is returned as it is, and target is not used.
		/// </summary>
		public async Task<Result> Disconnect(string target, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				return await Link.WriteAsync(DisconnectCommand.Default, cancellationToken).OnBoth(_ =>
				{
					Link.Close();
				}).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Reads the device configuration, trying up to 10 times. Each try writes the read command,
		/// reads until the terminator bytes passed to ReadAsync, bounded by Timeout, and parses the
		/// reply with GetResponseValues.
		/// </summary>
		public async Task<Result<List<ResponseValue>>> ReadConfiguration(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try
			{
				string errorMessage = string.Empty;
				// On failure the error is kept and the loop waits 1000 ms, including after the
				// tenth try. At most ten failed tries take about ten seconds plus the read
				// timeouts, and only the last error is reported.
				for (int attempt = 0; attempt < 10; attempt++)
				{
					Result<List<ResponseValue>> result = await Link
					.WriteAsync(ReadConfigurationCommand.Default, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 0x17, 0x1c, 0x14, 0x00, 0x0d }), Timeout, "Read configuration timeout", cancellationToken).ToResult("Failed to read configuration"))
					.OnSuccess((Response response) => GetResponseValues(response).ToResult("Error while parsing parameters"))
					.ConfigureAwait(false);

					if (result.IsSuccess)
					{
						return result;
					}

					errorMessage = result.Error;
					// Task.Delay throws if the token is cancelled, so cancelling during a retry
					// pause ends with an exception rather than a failed Result.
					await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
				}

				return Result.Fail<List<ResponseValue>>(errorMessage);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Writes parameters in batches and then asks the device to store them. A batch whose reply
		/// does not report the expected number of parameters stops the method before the store
		/// command is sent.
		/// </summary>
		public async Task<Result> StoreConfiguration(Dictionary<int, object> propertyEntries, IDeviceFeatures deviceFeatures, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try
			{
				// SetParametersCommand.Create turns the key/value entries into one or more
				// commands. Each command carries its own ParameterCount, which is checked against
				// the device's reply.
				var setParameterCommands = SetParametersCommand.Create(propertyEntries
					.Select(x => new SetParameter(x.Key, x.Value)));

				foreach (var command in setParameterCommands)
				{
					// For each batch the reply is parsed into an integer count through
					// GetParameterResult, logged, and compared. For example, a batch of 20
					// parameters needs a reply count of exactly 20.
					var setParameterResult = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed get response"))
					.OnSuccess(response => GetParameterResult(response))
					.OnSuccess((int paramCount) =>
					{
						Log.Debug($"StoreConfiguration ParamCount expected: {command.ParameterCount}, actual: {paramCount}");
					})
					.Ensure((int paramCount) => paramCount == command.ParameterCount, $"SETPARAM_RESULT does not match.")
					.ConfigureAwait(false);

					if (setParameterResult.IsFailure)
					{
						return setParameterResult;
					}
				}

				// Uses the per-link-type store timeout from deviceFeatures if it has one for
				// Link.LinkType, and Timeout otherwise.
				int storeConfigurationTimeout = deviceFeatures.StoreConfigurationTimeouts().TryGetValue(Link.LinkType, out int timeout) ? timeout : Timeout;

				// Storing succeeds only when GetStoreConfigurationValue reads the integer 1 from
				// the reply. Any other value gives "Save command failed".
				return await Link
					.WriteAsync(new StoreConfigurationCommand(), cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), storeConfigurationTimeout, "Timeout", cancellationToken).ToResult("Failed get response"))
					.OnSuccess(response => GetStoreConfigurationValue(response))
					.Ensure((int value) => value == 1, "Save command failed")
					.ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends a SIM PIN command and parses the reply through GetSimInfo. The wait for the reply
		/// is 25000 ms for ToggleActiveSim and Timeout for every other operation code.
		/// </summary>
		public async Task<Result<SimOperationInfo>> SimPinOperation(string port, SimPinOperationCode operationCode, string currentPin, string newPin, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = new SimPinOperationCommand(operationCode, currentPin, newPin);

				var result = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(async () => await ResultTimeoutExtension
						.ExecuteWithTimeout(token =>
							Link.ReadAsync(token, new byte[] { 13 }), operationCode == SimPinOperationCode.ToggleActiveSim ? 25000 : Timeout, "Timeout", cancellationToken)
						.ToResult("Failed set simpin"))
					.OnSuccess(GetSimInfo)
					.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sets a keyword and its repeat through one text command, then parses the reply into
		/// KeywordInfo. A reply that cannot be parsed becomes "Failed to get response".
		/// </summary>
		public async Task<Result<KeywordInfo>> SetKeyword(string keyword, string keywordRepeat, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				var command = new SetKeywordCommand(keyword, keywordRepeat);

				var result = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to set keyword"))
					.OnSuccess((Response response) => GetKeywordInfo(response))
					.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends the keyword entry command and maps the reply through GetKeywordInfo, the same way
		/// SetKeyword does.
		/// </summary>
		public async Task<Result<KeywordInfo>> EnterKeyword(string keyword, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				var command = new EnterKeywordCommand(keyword);
				var result = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed enter keyword"))
					.OnSuccess(GetKeywordInfo)
					.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Keyword status over a link that is already open, holding the semaphore around
		/// GetKeywordStatusInternal.
		/// </summary>
		public async Task<Result<KeywordInfo>> GetKeywordStatus(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				return await GetKeywordStatusInternal(cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// When disableLog is true, this overload opens target itself and turns logging off before
		/// the query, then turns logging back on and closes afterwards. When it is false, target is
		/// not used and the link must already be open.
		/// </summary>
		public async Task<Result<KeywordInfo>> GetKeywordStatus(string target, bool disableLog, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try
			{
				// If opening or turning logging off fails, the link is closed and the keyword
				// query never runs.
				if (disableLog)
				{
					var log = await Link.OpenAsync(target, cancellationToken)
						.OnSuccess(() => Link.WriteAsync(DisableLogCommand.Default, cancellationToken))
						.OnSuccess(() => ResultTimeoutExtension
						.ExecuteWithTimeout(token => Link.ReadAsync(token), Timeout, "Log disable timeout", cancellationToken).ToResult("Not connected"))
						.ConfigureAwait(false);

					if (log.IsFailure)
					{
						Link.Close();
						return Result.Fail<KeywordInfo>("Failed to disable log");
					}
				}

				var keywordInfo = await GetKeywordStatusInternal(cancellationToken).ConfigureAwait(false);

				// Turning logging back on and closing happen after the query, whatever its
				// outcome. The keyword result is returned no matter what that write does.
				if (disableLog)
				{
					await Link
						.WriteAsync(EnableLogCommand.Default, cancellationToken)
						.OnBoth(_ => Link.Close()).ConfigureAwait(false);
				}

				return keywordInfo;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Shared by both GetKeywordStatus overloads. It writes the status command, reads one reply
		/// bounded by Timeout and converts it with GetKeywordInfo. The caller must hold the
		/// semaphore.
		/// </summary>
		private Task<Result<KeywordInfo>> GetKeywordStatusInternal(CancellationToken cancellationToken)
		{
			return Link
			.WriteAsync(GetKeywordStatusCommand.Default, cancellationToken)
			.OnSuccess(() => ResultTimeoutExtension
			.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to get keyword status"))
			.OnSuccess((Response response) => GetKeywordInfo(response))
			.ToResult("Failed to get response");
		}

		/// <summary>
		/// Sends the remove-keyword command and returns the KeywordInfo parsed from the reply.
		/// </summary>
		public async Task<Result<KeywordInfo>> RemoveKeyword(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				return await Link
					.WriteAsync(RemoveKeywordCommand.Default, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to get keyword status"))
					.OnSuccess((Response response) => GetKeywordInfo(response))
					.ToResult("Failed to get response").ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends the old and new keyword in one command and returns the parsed KeywordInfo.
		/// </summary>
		public async Task<Result<KeywordInfo>> ChangeKeyword(string oldKeyword, string newKeyword, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				var command = new ChangeKeywordCommand(oldKeyword, newKeyword);

				return await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to change keyword"))
					.OnSuccess((Response response) => GetKeywordInfo(response))
					.ToResult("Failed to get response").ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Opens target, turns logging off, requests the unlock code, then turns logging back on
		/// and closes the link before checking the reply. Because of that order, the link is closed
		/// on every path after a failed or successful query.
		/// </summary>
		public async Task<Result<string>> GetUnlockCode(string target, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				var log = await Link.OpenAsync(target, cancellationToken)
					.OnSuccess(() => Link.WriteAsync(DisableLogCommand.Default, cancellationToken))
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token), Timeout, "Log disable timeout", cancellationToken).ToResult("Not connected"))
					.ConfigureAwait(false);

				if (log.IsFailure)
				{
					Link.Close();
					return Result.Fail<string>("Failed to disable log");
				}

				var command = GetKeywordUnlockCommand.Default;

				var unlockCode = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to get unlock code"))
					.ConfigureAwait(false);

				// The log is re-enabled and the link closed even when the unlock code read failed,
				// so the port is not left open.
				await Link
					.WriteAsync(EnableLogCommand.Default, cancellationToken)
					.OnBoth(_ => Link.Close()).ConfigureAwait(false);

				if (unlockCode.IsFailure)
				{
					return Result.Fail<string>(unlockCode.Error);
				}

				// Only replies that start with "<UNLCKCODE>" are accepted.
				if (!unlockCode.Value.Text.StartsWith("<UNLCKCODE>"))
				{
					return Result.Fail<string>("Invalid response");
				}

				// Strips every "<UNLCKCODE>:" occurrence. For example, "<UNLCKCODE>:ABC" becomes
				// "ABC", and any trailing characters of the reply are kept.
				return Result.Ok(unlockCode.Value.Text.Replace("<UNLCKCODE>:", string.Empty));
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends the unlock code and parses the reply as KeywordInfo. A reply that cannot be parsed
		/// becomes "Failed to get response".
		/// </summary>
		public async Task<Result<KeywordInfo>> UnlockDevice(string code, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				var command = new UnlockCommand(code);

				return await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed enter keyword"))
					.OnSuccess((Response response) => GetKeywordInfo(response))
					.ToResult("Failed to get response").ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Two exchanges in a row: reset to defaults, then store. The first reply must equal
		/// "&lt;DEFAULT_CFG_END&gt;\r" exactly, with an ordinal comparison, or the store command is
		/// never written.
		/// </summary>
		public async Task<Result> ResetToDefault(CancellationToken token)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				var command = ResetToDefaultCommand.Default;
				var storeConfigurationCommand = new StoreConfigurationCommand();

				// The store reply is bounded by SerialPortReadRecordsTimeout (30000 ms) on every
				// link type, and it counts as success only when the value parsed from it is 1.
				return await Link
					.WriteAsync(command, token)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(readToken => Link.ReadAsync(readToken, new byte[] { 13 }), Timeout, "Timeout", token).ToResult("Failed reset to default"))
					.Ensure((Response response) => string.Equals(response.Text, "<DEFAULT_CFG_END>\r", StringComparison.Ordinal), "Reset failed")
					.OnSuccess((Response response) => Link.WriteAsync(storeConfigurationCommand, token))
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(readToken => Link.ReadAsync(readToken, new byte[] { 13 }), SerialPortReadRecordsTimeout, "Timeout", token).ToResult("Failed get responce"))
					.OnSuccess((Response response) => GetStoreConfigurationValue(response))
					.Ensure((int value) => value == 1, "Save command failed")
					.ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Downloads stored records into fileInfo. The file gets a header first and then payload
		/// blocks as they arrive. Progress is published through Messenger as TransmissionEventArgs,
		/// and the Finished event is always sent in finally.
		/// </summary>
		public async Task<Result> ReadRecords(string imei, FileInfo fileInfo, CancellationToken token, bool CanDeleteRecords)
		{
			// Records reads get a longer timeout: 30000 ms on a serial port and 60000 ms over
			// Bluetooth. Any other link type passes 0 to the factory.
			int timeoutOverride = 0;
			if (Link.LinkType == LinkType.SerialPort)
			{
				timeoutOverride = SerialPortReadRecordsTimeout;
			}

			if (Link.LinkType == LinkType.BlueTooth)
			{
				timeoutOverride = BlueToothReadRecordsTimeout;
			}

			Log.Debug("[Reading records] Start");
			RecordsFileWriter writer = null;
			// The semaphore is held for the whole download, across every GetRecords round.
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				Messenger.Instance.Send(new TransmissionEventArgs(TransmissionState.Started, 0));
				long totalRecordCount = 0;

				// Asks for the total record count. The first read waits for the command's
				// ExpectedResponseId and the second for a RecordsCount response, whose first 8
				// payload bytes are read as an Int64.
				var recordsCountResult = await _commandFactory
					.CreateCommand(CommandId.GetTotalRecordsCount, timeoutOverride)
					.ToTaskResult("Invalid command")
					.OnSuccess(command => Link
						.WriteAsync(command, token)
						.OnSuccess(() => AdvancedReadInternal(command, token))
						.OnSuccess(response => AdvancedReadInternal(command, ResponseId.RecordsCount, token))
						.OnSuccess(response =>
						{
							totalRecordCount = EndianBitConverter.ToInt64(response.Payload, 0);
						}))
					.ConfigureAwait(false);

				if (recordsCountResult.IsFailure)
				{
					Log.Error($"Failed to read records. Error: {recordsCountResult.Error}");
					return Result.Fail(recordsCountResult.Error);
				}

				Log.Debug($"--> Total records available {totalRecordCount}");
				// A device with no records reports a failure rather than writing an empty file.
				if (totalRecordCount == 0)
				{
					return Result.Fail("There are no records");
				}

				// The Int64 count is cast to int for the event, so counts above int.MaxValue do
				// not keep their value.
				Messenger.Instance.Send(new TransmissionEventArgs(TransmissionState.TotalCount, (int)totalRecordCount));

				// Header layout: a 16-bit IMEI length from EndianBitConverter followed by the
				// IMEI's ASCII bytes. For example, a 15-character IMEI gives a 17-byte header.
				var imeiBytes = Encoding.ASCII.GetBytes(imei);
				var header = new byte[imeiBytes.Length + 2];
				Array.Copy(EndianBitConverter.GetBytes((short)imeiBytes.Length), 0, header, 0, 2);
				Array.Copy(imeiBytes, 0, header, 2, imeiBytes.Length);

				writer = new RecordsFileWriter(fileInfo);
				writer.Write(header);

				// Each round sends GetRecords, skips any RecordsCount progress replies, reads the
				// Ack that says how many records are pending, reads the data block and writes it.
				// Records are deleted only if CanDeleteRecords is set. The loop ends when nothing
				// is pending, a block is empty, or a step fails.
				while (true)
				{
					var getRecordsCommand = _commandFactory.CreateCommand(CommandId.GetRecords, timeoutOverride);

					// The read accepts either the command's expected id or RecordsCount, because
					// the device may send progress counts before the Ack.
					var recordsResult = await Link
						.WriteAsync(getRecordsCommand.Value, token)
						.OnSuccess(() => AdvancedReadInternal(getRecordsCommand.Value, new[] { getRecordsCommand.Value.ExpectedResponseId, ResponseId.RecordsCount }, token))
						.ConfigureAwait(false);

					// Keeps reading while replies parse as RecordsCountResponse. Each one
					// publishes a Counting event, and the first reply that does not parse ends the
					// inner loop and is then treated as the Ack.
					while (true)
					{
						if (recordsResult.IsFailure)
						{
							Log.Error($"Failed to read records. Error: {recordsResult.Error}");
							return Result.Fail(recordsResult.Error);
						}

						// The second output of TryParse is discarded; only the first short is
						// reported as progress.
						if (!RecordsCountResponse.TryParse(recordsResult.Value, out short recordsCount, out short _))
						{
							break;
						}

						Messenger.Instance.Send(new TransmissionEventArgs(TransmissionState.Counting, recordsCount));

						recordsResult = await AdvancedReadInternal(getRecordsCommand.Value, new[] { getRecordsCommand.Value.ExpectedResponseId, ResponseId.RecordsCount }, token)
							.ConfigureAwait(false);
					}

					// Finishes successfully when the reply is not an Ack or reports 0 pending
					// records.
					if (!AckResponse.TryParse(recordsResult.Value, out int pendingRecords) || pendingRecords == 0)
					{
						return Result.Ok();
					}

					// Reads the data block that follows the Ack, waiting specifically for
					// ResponseId.Records.
					var recordsDataResult = await AdvancedReadInternal(getRecordsCommand.Value, ResponseId.Records, token).ConfigureAwait(false);
					if (recordsDataResult.IsFailure)
					{
						Log.Error($"Failed to read records. Error: {recordsDataResult.Error}");
						return Result.Fail(recordsDataResult.Error);
					}

					// An empty data block also ends the download as a success.
					if (recordsDataResult.Value.PayloadLength == 0)
					{
						return Result.Ok();
					}

					// writer.Write returns a count that is published as the Transferred progress
					// value.
					var writtenCount = writer.Write(recordsDataResult.Value.Payload);
					Messenger.Instance.Send(new TransmissionEventArgs(TransmissionState.Transferred, writtenCount));

					// When enabled, the records just saved are deleted from the device before the
					// next GetRecords round. A failed delete aborts the download.
					if (CanDeleteRecords)
					{
						var deleteResult = await _commandFactory
							.CreateCommand(CommandId.RemoveReadRecords, timeoutOverride)
							.ToTaskResult("Invalid command")
							.OnSuccess(command => Link
								.WriteAsync(command, token)
								.OnSuccess(() => AdvancedReadInternal(command, token)))
							.ConfigureAwait(false);

						if (deleteResult.IsFailure)
						{
							Log.Error($"Failed to read records. Error: {deleteResult.Error}");
							return Result.Fail(deleteResult.Error);
						}
					}
				}
			}
			finally
			{
				// This runs on every exit, including early returns: the Finished event is sent and
				// the semaphore released. Then the file is saved, but only if the header step had
				// already created the writer.
				Messenger.Instance.Send(new TransmissionEventArgs(TransmissionState.Finished, 0));
				_semaphore.Release();
				writer?.Save();
				Log.Debug("[Reading records] End");
			}
		}

		/// <summary>
		/// The four status readers differ only in the CommandId given to GetDeviceStatus.
		/// </summary>
		public Task<Result<List<ResponseValue>>> GetInternalDeviceStatus(CancellationToken cancellationToken)
		{
			return GetDeviceStatus(CommandId.GetStatusData, cancellationToken);
		}

		/// <summary>
		/// Sends the chosen extended status group as the payload of the extended status command.
		/// </summary>
		public Task<Result<List<ResponseValue>>> GetExtendedDeviceStatus(ExtendedStatusDataGroups extendedStatusDataGroup, CancellationToken cancellationToken)
		{
			return GetExtendedDeviceStatusGroup(CommandId.GetExtendedStatusData, extendedStatusDataGroup, cancellationToken);
		}

		public Task<Result<List<ResponseValue>>> GetIoDeviceStatus(CancellationToken cancellationToken)
		{
			return GetDeviceStatus(CommandId.RequestIoInfo, cancellationToken);
		}

		public Task<Result<List<ResponseValue>>> GetObdDeviceStatus(CancellationToken cancellationToken)
		{
			return GetDeviceStatus(CommandId.RequestObdInfo, cancellationToken);
		}

		public Task<Result<List<ResponseValue>>> GetLvcanDeviceStatus(CancellationToken cancellationToken)
		{
			return GetDeviceStatus(CommandId.RequestLvcanInfo, cancellationToken);
		}

		/// <summary>
		/// Multi-packet status read. An Ack reply gives how many more packets follow, then each
		/// packet is read and parsed with StatusDataResponse.GetValues without the extended flag,
		/// and all values are added to one list.
		/// </summary>
		private async Task<Result<List<ResponseValue>>> GetDeviceStatus(CommandId commandId, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = _commandFactory.CreateCommand(commandId)
					.ToResult("Invalid command");

				if (command.IsFailure)
				{
					return Result.Fail<List<ResponseValue>>(command.Error);
				}

				// Nothing is collected unless the Ack step succeeds. Its reply is turned into the
				// number of packets that follow, and a count of 0 returns an empty list.
				var additionalResponsesCount = await Link
					.WriteAsync(command.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command.Value, ResponseId.Ack, cancellationToken))
					.OnSuccess(response => response.ToAdditionalResponsesCount(ResponseId.Ack))
					.ConfigureAwait(false);

				if (additionalResponsesCount.IsFailure)
				{
					return Result.Fail<List<ResponseValue>>(additionalResponsesCount.Error);
				}

				Log.Debug($"Expected packets: {additionalResponsesCount.Value}");
				var responseValues = new List<ResponseValue>();
				bool responseFailed = false;

				// The extra packets are read without writing anything new, so they must come in
				// right after the Ack.
				for (int i = 0; i < additionalResponsesCount.Value; i++)
				{
					await AdvancedReadInternal(command.Value, cancellationToken)
						.OnFailure(() =>
						{
							responseFailed = true;
						})
						.OnSuccess(response => Result.Ok(StatusDataResponse.GetValues(response, false)))
						.OnSuccess(values =>
						{
							responseValues.AddRange(values);
						}).ConfigureAwait(false);

					// A failed packet read, whatever the cause, is reported as "Crc failed." and
					// the values already collected are dropped.
					if (responseFailed)
					{
						return Result.Fail<List<ResponseValue>>("Crc failed.");
					}
				}

				return Result.Ok(responseValues);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Same flow as GetDeviceStatus. The differences are that the group value is sent as the
		/// command payload and that packets are parsed with the extended flag set to true.
		/// </summary>
		private async Task<Result<List<ResponseValue>>> GetExtendedDeviceStatusGroup(CommandId commandId, ExtendedStatusDataGroups extendedStatusDataGroup, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				// Value() turns the group enum into the payload bytes for the command.
				var payload = extendedStatusDataGroup.Value();
				var command = _commandFactory.CreateCommand(commandId, payload);

				var additionalResponsesCount = await Link
					.WriteAsync(command.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command.Value, ResponseId.Ack, cancellationToken))
					.OnSuccess(response => response.ToAdditionalResponsesCount(ResponseId.Ack))
					.ConfigureAwait(false);

				if (additionalResponsesCount.IsFailure)
				{
					return Result.Fail<List<ResponseValue>>(additionalResponsesCount.Error);
				}

				Log.Debug($"Expected packets: {additionalResponsesCount.Value}");
				var responseValues = new List<ResponseValue>();
				bool responseFailed = false;

				for (int i = 0; i < additionalResponsesCount.Value; i++)
				{
					await AdvancedReadInternal(command.Value, cancellationToken)
						.OnFailure(() =>
						{
							responseFailed = true;
						})
						.OnSuccess(response => Result.Ok(StatusDataResponse.GetValues(response, true)))
						.OnSuccess(values =>
						{
							responseValues.AddRange(values);
						}).ConfigureAwait(false);

					if (responseFailed)
					{
						return Result.Fail<List<ResponseValue>>("Crc failed.");
					}
				}

				return Result.Ok(responseValues);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Returns the raw payload of the ID request reply. LlsFuel selects the fuel sensor
		/// request, and every other SensorType selects the Dallas temperature request.
		/// </summary>
		public async Task<Result<byte[]>> GetSenorsIds(SensorType sensorType, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try
			{
				var commandId = sensorType == SensorType.LlsFuel ? CommandId.RequestLlsFuelIds : CommandId.RequestDallasTemperatureIds;

				var result = await _commandFactory
					.CreateCommand(commandId)
					.ToTaskResult("Invalid command")
					.OnSuccess(command => Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command, cancellationToken))).ConfigureAwait(false);

				return result.IsSuccess ? Result.Ok(result.Value.Payload) : Result.Fail<byte[]>(result.Error);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Formatting can take longer than a normal reply, so a per-link-type timeout from
		/// deviceFeatures overrides the default when one exists.
		/// </summary>
		public Task<Result> FormatMicroSd(IDeviceFeatures deviceFeatures, CancellationToken cancellationToken)
		{
			if (deviceFeatures.FormatSdCardTimeouts().TryGetValue(Link.LinkType, out int timeout))
			{
				return ExecuteAdvancedCommand(CommandId.FormatSdCard, cancellationToken, timeout);
			}

			return ExecuteAdvancedCommand(CommandId.FormatSdCard, cancellationToken);
		}

		/// <summary>
		/// These four reset operations each send a single advanced command without payload and only
		/// check that a valid reply arrives.
		/// </summary>
		public Task<Result> ResetSentData(CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommand(CommandId.ResetSentData, cancellationToken);
		}

		public Task<Result> ResetReceivedData(CancellationToken token)
		{
			return ExecuteAdvancedCommand(CommandId.ResetReceivedData, token);
		}

		public Task<Result> ResetSentSms(CancellationToken token)
		{
			return ExecuteAdvancedCommand(CommandId.ResetSentSms, token);
		}

		public Task<Result> ResetReceivedSms(CancellationToken token)
		{
			return ExecuteAdvancedCommand(CommandId.ResetReceivedSms, token);
		}

		/// <summary>
		/// Reads the payload of the TSM check reply. The check passes only when every byte is zero,
		/// which is also the case for an empty payload; any other byte gives "No TSM connected".
		/// </summary>
		public async Task<Result> CheckTsmConnection(CancellationToken cancellationToken)
		{
			var result = await ExecuteAdvancedCommandGetPayload(CommandId.CheckTsmConnection, cancellationToken);

			if (result.IsSuccess)
			{
				// All on an empty payload returns true, so a reply with no payload bytes counts as
				// connected.
				return result.Value.All(x => x.Equals((byte)0))
					? Result.Ok()
					: Result.Fail("No TSM connected");
			}

			return Result.Fail(result.Error);
		}

		/// <summary>
		/// Converts lockCode to bytes, sends them as the payload of ResetSpecId, and treats an
		/// all-zero reply payload as success.
		/// </summary>
		public async Task<Result> UnlockSimCard(string lockCode, CancellationToken cancellationToken)
		{
			var lockCodeBytes = Helpers.Converters.StringToByteArray(lockCode);
			// A code that Converters.StringToByteArray cannot convert is rejected before anything
			// is written to the link.
			if (lockCodeBytes == null)
			{
				Log.Error("Unable to convert lockCode to byte array");
				return Result.Fail("Failed to unlock SIM. Provided unlock code is invalid.");
			}

			var result = await ExecuteAdvancedCommandWithPayload(CommandId.ResetSpecId, lockCodeBytes, cancellationToken).ConfigureAwait(false);

			// A failed exchange and a reply with any non-zero byte both give the same "invalid
			// code" failure message.
			if (result.IsSuccess && result.Value.All(x => x.Equals((byte)0)))
			{
				return Result.Ok();
			}

			return Result.Fail("Failed to unlock SIM. Provided unlock code is invalid.");
		}

		/// <summary>
		/// The parameter id is sent as a 16-bit value built by EndianBitConverter, and the whole
		/// AdvancedResponse is returned to the caller for parsing.
		/// </summary>
		public Task<Result<AdvancedResponse>> GetSingleParameterData(DeviceStatusParameterId parameterId, CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommandWithResponse(CommandId.GetSingleParameterData, EndianBitConverter.GetBytes((short)parameterId), cancellationToken);
		}

		/// <summary>
		/// Sends the bind status command with an empty payload and returns the whole reply.
		/// </summary>
		public Task<Result<AdvancedResponse>> GetIccidBindStatus(CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommandWithResponse(CommandId.GetIccidBindStatus, new byte[0], cancellationToken);
		}

		/// <summary>
		/// The activation code travels as ASCII bytes, and timeoutOverride becomes the command's
		/// reply timeout. UnlockIccid below builds its payload the same way.
		/// </summary>
		public Task<Result<AdvancedResponse>> BindIccid(string activationCode, int timeoutOverride, CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommandWithResponse(CommandId.BindIccid, Encoding.ASCII.GetBytes(activationCode), timeoutOverride, cancellationToken);
		}

		public Task<Result<AdvancedResponse>> UnlockIccid(string activationCode, int timeoutOverride, CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommandWithResponse(CommandId.UnlockIccid, Encoding.ASCII.GetBytes(activationCode), timeoutOverride, cancellationToken);
		}

		/// <summary>
		/// Runs a command described entirely by args, then accepts either its ack id or its nack
		/// id. The reply payload is turned into text, and that text becomes the success value for
		/// an ack and the error for a nack.
		/// </summary>
		public async Task<Result<string>> ExecuteDynamicCommand(CancellationToken cancellationToken, StatusTransferArgs args)
		{
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try
			{
				// An empty PayloadBytes chooses the factory overload without payload. A null
				// PayloadBytes would throw here.
				var command = args.PayloadBytes.Length != 0
					? _commandFactory.CreateCommand(args.RequestId, args.PayloadBytes, args.ResponseTimeout, args.ResponseAckId)
					: _commandFactory.CreateCommand(args.RequestId, args.ResponseTimeout, args.ResponseAckId);

				// Reads with a two-element expected array, so the first entry, ResponseAckId,
				// decides which error message AdvancedReadInternal builds.
				var result = await Link
					.WriteAsync(command.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command.Value, new[] { args.ResponseAckId, args.ResponseNackId }, cancellationToken))
					.ConfigureAwait(false);

				if (result.IsSuccess)
				{
					// Any byte above 127 switches to hex text from BitConverter.ToString, for
					// example "0A-FF". Otherwise the payload is decoded as ASCII.
					var payloadText = result.Value.Payload.Any(x => x > 127)
						? BitConverter.ToString(result.Value.Payload)
						: Encoding.ASCII.GetString(result.Value.Payload);

					// A valid reply whose id is neither the ack nor the nack id falls through to
					// the failure below.
					if (result.Value.ResponseId == args.ResponseAckId)
					{
						return Result.Ok(payloadText);
					}

					if (result.Value.ResponseId == args.ResponseNackId)
					{
						return Result.Fail<string>(payloadText);
					}
				}

				return Result.Fail<string>(result.Error);
			}
			finally
			{
				_semaphore.Release();
			}
		}
		#endregion

		#region internal_methods

		/// <summary>
		/// These static helpers lift a text Response into Result/Maybe chains and hand it to the
		/// matching response parser.
		/// </summary>
		internal static Maybe<DeviceInfo> GetDeviceInfo(Response response)
			=> response.ToResult().OnSuccess(InfoResponse.GetResponseValues);
		internal static Maybe<string> GetBlueNrgInfo(Response response)
			=> response.ToResult().OnSuccess(InfoResponse.GetBlueNrgInfo);

		/// <summary>
		/// Turns a null response into "Corrupted response" before ReadConfigurationResponse parses
		/// it.
		/// </summary>
		internal static Maybe<List<ResponseValue>> GetResponseValues(Response response)
			=> response.ToResult()
			.Ensure(responseDefault => responseDefault != null, "Corrupted response")
			.OnSuccess(ReadConfigurationResponse.GetResponseValues);

		/// <summary>
		/// Takes the first parsed value and runs int.Parse on its string form. A value that is not
		/// an integer throws instead of giving a failed Result.
		/// </summary>
		internal static Result<int> GetParameterResult(Response response)
			=> response
			.ToResult()
			.OnSuccess(SetParametersResponse.GetResponseValues)
			.OnSuccess((List<ResponseValue> responsevalues) => responsevalues.FirstOrDefault().Value)
			.OnSuccess((value) => int.Parse(value.ToString()));

		/// <summary>
		/// Wraps SimOperationResponse parsing for the SIM PIN flow.
		/// </summary>
		internal static Maybe<SimOperationInfo> GetSimInfo(Response response)
			=> response.ToResult().OnSuccess((Response responseDefault) => SimOperationResponse.GetResponseValues(responseDefault));

		/// <summary>
		/// BLE discovery parsing always succeeds at this level, so any problem has to show up in
		/// the values returned.
		/// </summary>
		internal static Result<List<ResponseValue>> GetBleDiscoverValues(AdvancedResponse response)
			=> Result.Ok(BleDiscoverResponse.GetValues(response));

		/// <summary>
		/// Shared parser for the replies of every keyword command.
		/// </summary>
		private static Maybe<KeywordInfo> GetKeywordInfo(Response response)
			=> response.ToResult().OnSuccess((Response responseDefault) => KeywordResponse.GetResponseValues(responseDefault));

		/// <summary>
		/// Returns the store result as an integer. The first parsed value must parse as an
		/// invariant-culture integer; StoreConfiguration and ResetToDefault then require it to
		/// equal 1.
		/// </summary>
		private static Result<int> GetStoreConfigurationValue(Response response)
		{
			Maybe<List<ResponseValue>> responseValues = StoreConfigurationResponse.GetResponseValues(response);

			// A reply that StoreConfigurationResponse cannot convert gives "Conversion failed".
			if (responseValues.HasNoValue)
			{
				return Result.Fail<int>("Conversion failed");
			}

			var responseValuesValue = responseValues.Value;

			// A null or empty value list and a value that is not a number both give "No response".
			if (responseValuesValue == null || responseValuesValue.Count == 0)
			{
				return Result.Fail<int>("No response");
			}

			string valueStr = responseValuesValue[0].Value?.ToString();
			if (valueStr == null || !int.TryParse(valueStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
			{
				return Result.Fail<int>("No response");
			}

			return Result.Ok(value);
		}

		/// <summary>
		/// Writes the reboot command and does not wait for any reply.
		/// </summary>
		public async Task<Result> Reboot(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				return await Link.WriteAsync(RebootCommand.Default, cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// BLE scan with a 30000 ms reply timeout. The Ack gives the number of extra packets, and
		/// each packet is parsed with GetBleDiscoverValues and added to one list.
		/// </summary>
		public async Task<Result<List<ResponseValue>>> DiscoverBleDevices(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = _commandFactory.CreateCommand(CommandId.ScanBtBleDevices, SerialPortReadRecordsTimeout)
					.ToResult("Invalid command");

				// Each extra packet is read with the command's own expected id, and the first
				// failure returns its error while dropping the values already collected.
				var additionalResponsesCount = await Link
				.WriteAsync(command.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command.Value, ResponseId.Ack, cancellationToken))
					.OnSuccess(response => response.ToAdditionalResponsesCount(ResponseId.Ack))
					.ConfigureAwait(false);

				if (additionalResponsesCount.IsFailure)
				{
					return Result.Fail<List<ResponseValue>>(additionalResponsesCount.Error);
				}

				Log.Debug($"Expected packets: {additionalResponsesCount.Value}");
				var responseValues = new List<ResponseValue>();

				for (int i = 0; i < additionalResponsesCount.Value; i++)
				{
					var read = await AdvancedReadInternal(command.Value, cancellationToken)
						.OnSuccess(response =>
						{
							return GetBleDiscoverValues(response);
						}).OnSuccess(values =>
						{
							responseValues.AddRange(values);
						}).ConfigureAwait(false);

					if (read.IsFailure)
					{
						return Result.Fail<List<ResponseValue>>(read.Error);
					}
				}
				return Result.Ok(responseValues);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Connects to the BLE device at address, sent as the raw payload, and gathers the parsed
		/// service entries from each extra packet that follows the Ack.
		/// </summary>
		public async Task<Result<List<ResponseValue>>> GetBleServices(byte[] address, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				// The connect command gets a 30000 ms reply timeout, like the scan.
				var command = _commandFactory.CreateCommand(CommandId.ConnectToBtBleDevice, address, SerialPortReadRecordsTimeout)
					.ToResult("Invalid command");

				var additionalResponsesCount = await Link
				.WriteAsync(command.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command.Value, ResponseId.Ack, cancellationToken))
					.OnSuccess(response => response.ToAdditionalResponsesCount(ResponseId.Ack))
					.ConfigureAwait(false);

				if (additionalResponsesCount.IsFailure)
				{
					return Result.Fail<List<ResponseValue>>(additionalResponsesCount.Error);
				}

				Log.Debug($"Expected packets: {additionalResponsesCount.Value}");
				var responseValues = new List<ResponseValue>();

				for (int i = 0; i < additionalResponsesCount.Value; i++)
				{
					var read = await AdvancedReadInternal(command.Value, cancellationToken)
						.OnSuccess(response =>
						{
							var values = new BleServicesParser(response).GetValue();
							responseValues.AddRange(values);
						}).ConfigureAwait(false);

					if (read.IsFailure)
					{
						return Result.Fail<List<ResponseValue>>(read.Error);
					}
				}

				return Result.Ok(responseValues);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Turns device logging on, collects every text line read until logCaptureTimeout passes or
		/// the caller cancels, then turns logging off again. The semaphore is awaited before the
		/// try block.
		/// </summary>
		public async Task<Result<StringBuilder>> CaptureLog(TimeSpan logCaptureTimeout, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			var sb = new StringBuilder();
			try
			{
				await Link.WriteAsync(EnableLogCommand.Default, cancellationToken).ConfigureAwait(false);
				// The linked source ends the loop for either the timeout or the caller's
				// cancellation.
				using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
				cts.CancelAfter(logCaptureTimeout);

				// Reads that time out or fail are skipped, so quiet periods only lengthen the
				// capture. The loop checks the token only between reads.
				while (!cts.IsCancellationRequested)
				{
					var responseResult = await ResultTimeoutExtension.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cts.Token)
						.ToResult("Got nothing").ConfigureAwait(false);

					// Lines are appended as they arrive, with no separator added between them.
					if (responseResult.IsSuccess)
					{
						sb.Append(responseResult.Value.Text);
					}
				}
				// Do not pass cancellationToken here because we can't send this command in that case
				await Link.WriteAsync(DisableLogCommand.Default, default).ConfigureAwait(false);

				return Result.Ok(sb);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Starts accelerometer capture. The capture time goes into one payload byte, and the reply
		/// is judged by StartAccResponseParser.
		/// </summary>
		public async Task<Result> StartCaptureAcc(int accCaptureTime, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				// The cast keeps only the low byte, so values above 255 wrap; for example, 300 is
				// sent as 44.
				var result = await _commandFactory
					.CreateCommand(CommandId.StartReadAcc, new byte[] { (byte)accCaptureTime }).ToTaskResult("Invalid command")
					.OnSuccess(command => Link.WriteAsync(command, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command, cancellationToken)))
					.ConfigureAwait(false);

				return result.IsFailure ? result : new StartAccResponseParser(result.Value).GetValue();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Stops capture with a single advanced command and no payload.
		/// </summary>
		public Task<Result> StopCaptureAcc(CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommand(CommandId.StopReadAcc, cancellationToken);
		}

		/// <summary>
		/// Gets the accelerometer results. The Ack gives how many packets follow, every packet is
		/// kept as it is, and AccResultParser then builds the results from the whole list.
		/// </summary>
		public async Task<Result<List<AccResult>>> UploadAccData(string imei, string logDir, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = _commandFactory.CreateCommand(CommandId.GetAccResult)
					.ToResult("Invalid command");

				var additionalResponsesCount = await Link
				.WriteAsync(command.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command.Value, ResponseId.Ack, cancellationToken))
					.OnSuccess(response => response.ToAdditionalResponsesCount(ResponseId.Ack))
					.ConfigureAwait(false);

				if (additionalResponsesCount.IsFailure)
				{
					return Result.Fail<List<AccResult>>(additionalResponsesCount.Error);
				}

				Log.Debug($"Expected packets: {additionalResponsesCount.Value}");
				var responses = new List<AdvancedResponse>();

				for (int i = 0; i < additionalResponsesCount.Value; i++)
				{
					var read = await AdvancedReadInternal(command.Value, cancellationToken)
						.OnSuccess(response =>
						{
							responses.Add(response);
						}).ConfigureAwait(false);

					if (read.IsFailure)
					{
						return Result.Fail<List<AccResult>>(read.Error);
					}
				}

				return new AccResultParser(responses).GetValue();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Payload is the output id followed by 1 for on; ToggleOffDout sends 0 instead. The id is
		/// truncated to one byte.
		/// </summary>
		public Task<Result> ToggleOnDout(int id, CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommand(CommandId.ToggleDout, new byte[] { (byte)id, 1 }, cancellationToken);
		}

		public Task<Result> ToggleOffDout(int id, CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommand(CommandId.ToggleDout, new byte[] { (byte)id, 0 }, cancellationToken);
		}

		/// <summary>
		/// Requests the dump file structure with a DownloadFile request whose Download parameter is
		/// the byte 1. All extra responses go to CaptureDumpParser.
		/// </summary>
		public async Task<Result<FileDumpStructure>> GetDumpFilesStructure(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var commandParameters = new FileManagement(
					FileManagementCommand.DownloadFile,
					new FileManagementParameter(
						FileManagementRequestParameter.Download,
						FileManagementParameterValue<byte>.Create(1)));

				var command = _commandFactory
					.CreateCommand(CommandId.FileManagementRequest, commandParameters.ToBytes())
					.ToResult("Invalid command");

				// GetAdditionalResponses writes the command, reads the Ack count and then that
				// many packets.
				var additionalResponsesResult = await GetAdditionalResponses(command.Value, ResponseId.Ack, cancellationToken).ConfigureAwait(false);

				return additionalResponsesResult.IsFailure
					? Result.Fail<FileDumpStructure>(additionalResponsesResult.Error)
					: new CaptureDumpParser(additionalResponsesResult.Value).GetValue();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Asks the device about each certificate type in a fixed order and lists those for which
		/// the parser returns a non-empty name.
		/// </summary>
		public async Task<Result<List<CertificateInDeviceInfo>>> ListExistingCertificateFiles(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			// Order of the checks: root certificate, device certificate, device private key.
			var certificateTypes = new[] { FileManagementRequestParameterDownloadValue.RootCertificate, FileManagementRequestParameterDownloadValue.DeviceCertificate, FileManagementRequestParameterDownloadValue.DevicePrivateKey };
			
			try
			{
				var existingCertificateFilesInDevice = new List<CertificateInDeviceInfo>();

				foreach (var certificateFileType in certificateTypes)
				{
					// Cancellation is checked once per type, between exchanges.
					if (cancellationToken.IsCancellationRequested)
					{
						return Result.Fail<List<CertificateInDeviceInfo>>("Operation was cancelled");
					}

					FileManagement commandParameters = await CertificatesUtils.GenerateDownloadRequestParameters(certificateFileType).ConfigureAwait(false);

					var downloadCommand = _commandFactory
					.CreateCommand(CommandId.FileManagementRequest, commandParameters.ToBytes())
					.ToResult("Invalid command");

					if (downloadCommand.IsFailure)
					{
						return Result.Fail<List<CertificateInDeviceInfo>>(downloadCommand.Error);
					}

					// Each reply is awaited under ResponseId.CertificateSaveCommand and parsed to
					// a string.
					var result = await Link
					.WriteAsync(downloadCommand.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(downloadCommand.Value, ResponseId.CertificateSaveCommand, cancellationToken))
					.OnSuccess(response => new CertificateExistanceInDeviceParser(response).GetValue()).ConfigureAwait(false);

					if (result.IsFailure)
					{
						return Result.Fail<List<CertificateInDeviceInfo>>(result.Error);
					}

					var value = result.Value;
					// A null or empty string means that certificate type is not on the device and
					// is left out of the list.
					if (!string.IsNullOrEmpty(value))
					{
						existingCertificateFilesInDevice.Add(new CertificateInDeviceInfo(value, certificateFileType));
					}
				}

				return Result.Ok(existingCertificateFilesInDevice);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Tells the device a certificate upload is coming, using parameters that CertificatesUtils
		/// builds from the file. The upload plan comes back for HandleFileDataSending.
		/// </summary>
		public async Task<Result<FileUploadInfo>> NotifyDeviceWithUploading(string filePath, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var commandParametersInfo = await CertificatesUtils.GenerateUploadNotificationParameters(filePath, cancellationToken).ConfigureAwait(false);
				
				if (commandParametersInfo.IsFailure)
				{
					return Result.Fail<FileUploadInfo>(commandParametersInfo.Error);
				}

				var commandParametersInfoValue = commandParametersInfo.Value;
				var uploadNotificationCommand = _commandFactory
					.CreateCommand(CommandId.FileManagementRequest, commandParametersInfoValue.CommandParameters.ToBytes())
					.ToResult("Invalid command");

				Log.Info("Parsing device ACK to certificate file uploading");

				var result = await Link
					.WriteAsync(uploadNotificationCommand.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(uploadNotificationCommand.Value, ResponseId.CertificateSaveCommand, cancellationToken))
					.OnSuccess(response => new UploadParser(response).GetValue()).ConfigureAwait(false);

				if (result.IsFailure)
				{
					return Result.Fail<FileUploadInfo>(result.Error);
				}

				Log.Info("ACK was successfully parsed");
				// The plan joins the locally computed packet count and chunk size with the value
				// parsed from the device's acknowledgement.
				return Result.Ok(new FileUploadInfo(commandParametersInfoValue.ExpectedDataPackets, commandParametersInfoValue.PayloadChunkSize, result.Value));
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Same as NotifyDeviceWithUploading, except that UploadFileUtils builds the parameters and
		/// the file's path on the device is part of the request.
		/// </summary>
		public async Task<Result<FileUploadInfo>> NotifyDeviceWithUploadingFile(string filePath, string filePathInDevice, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var commandParametersInfo = await UploadFileUtils.GenerateUploadNotificationParameters(filePath, filePathInDevice, cancellationToken).ConfigureAwait(false);

				if (commandParametersInfo.IsFailure)
				{
					return Result.Fail<FileUploadInfo>(commandParametersInfo.Error);
				}

				var commandParametersInfoValue = commandParametersInfo.Value;
				var uploadNotificationCommand = _commandFactory
					.CreateCommand(CommandId.FileManagementRequest, commandParametersInfoValue.CommandParameters.ToBytes())
					.ToResult("Invalid command");

				Log.Info("Parsing device ACK to file uploading");

				var result = await Link
					.WriteAsync(uploadNotificationCommand.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(uploadNotificationCommand.Value, ResponseId.CertificateSaveCommand, cancellationToken))
					.OnSuccess(response => new UploadParser(response).GetValue()).ConfigureAwait(false);

				if (result.IsFailure)
				{
					return Result.Fail<FileUploadInfo>(result.Error);
				}

				Log.Info("ACK was successfully parsed");
				return Result.Ok(new FileUploadInfo(commandParametersInfoValue.ExpectedDataPackets, commandParametersInfoValue.PayloadChunkSize, result.Value));
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends a FileInfo request for filePath and parses the reply with FileInfoParser.
		/// </summary>
		public async Task<Result<DeviceFileInfo>> RequestFileInfo(string filePath, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var commandParameters = new FileManagement(
						FileManagementCommand.FileInfo,
						new FileManagementParameter(
							FileManagementRequestParameter.RequestingPath, FileManagementParameterValue<string>.Create(filePath)));

				var requestFileInfoCommand = _commandFactory
					.CreateCommand(CommandId.FileManagementRequest, commandParameters.ToBytes())
					.ToResult("Invalid command");

				Log.Info("Parsing device ACK to file uploading");

				var result = await Link
					.WriteAsync(requestFileInfoCommand.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(requestFileInfoCommand.Value, ResponseId.CertificateSaveCommand, cancellationToken))
					.OnSuccess(response => new FileInfoParser(response).GetValue())
					.ConfigureAwait(false);

				return result.IsFailure
					? Result.Fail<DeviceFileInfo>(result.Error)
					: Result.Ok(result.Value);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Polls the device for LV-CAN program numbers until the parser reports a final state, for
		/// at most 60000 ms in total.
		/// </summary>
		public async Task<Result<List<ushort>>> GetLvCanProgramNumbers(CancellationToken token)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var commandResult = _commandFactory.CreateCommand(CommandId.RequestLvCanProgramNumbers);

				if (commandResult.HasNoValue)
				{
					return Result.Fail<List<ushort>>("Error creating RequestLvCanProgramNumbers command.");
				}

				var command = commandResult.Value;

				// The outer limit is BlueToothReadRecordsTimeout. Inside, each round writes the
				// request, reads a LvCanProgramNumbers reply and checks the parsed state.
				var lvCanNumbersResult = await ResultTimeoutExtension.ExecuteWithTimeout(async timeoutToken =>
				{
					while (!timeoutToken.IsCancellationRequested)
					{
						// The result of each write is not checked; a missing reply shows up as a
						// failed read.
						await Link.WriteAsync(command, token);

						var advancedResponseResult = await AdvancedReadInternal(command, ResponseId.LvCanProgramNumbers, token);

						if (advancedResponseResult.IsFailure)
						{
							return Result.Fail<List<ushort>>(advancedResponseResult.Error);
						}

						var parser = ProgramNumberResponseParser.GetValue(advancedResponseResult.Value);

						// Invalid response, CAN bus not connected, timeout and complete all end
						// the loop. Any other state falls through to another try.
						switch (parser.Value.State)
						{
							case ProgramNumberState.InvalidResponse:
								return Result.Fail<List<ushort>>("Invalid response");
							case ProgramNumberState.CanBusNotConnected:
								return Result.Fail<List<ushort>>("CAN bus not connected");
							case ProgramNumberState.Timeout:
								return Result.Fail<List<ushort>>("Timeout");
							case ProgramNumberState.Complete:
								return Result.Ok(parser.Value.Numbers);
						}

						// Waits 2000 ms between polls, so the outer limit allows roughly 30 rounds
						// plus read time.
						await Task.Delay(2000, token);
					}
					// Reached only when the timeout token is cancelled between rounds.
					return Result.Fail<List<ushort>>("Task timeout");
				}, BlueToothReadRecordsTimeout, "Task timeout", token);

				return lvCanNumbersResult.IsFailure ? Result.Fail<List<ushort>>(lvCanNumbersResult.Error) : Result.Ok(lvCanNumbersResult.Value);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Builds the payload for lock commands from the given lock, sends it and checks the reply
		/// with TstLockCommandsResponseParser. Failures are logged before they are returned.
		/// </summary>
		public async Task<Result> ExecuteLockCommand(TstLock tstLock, CommandId commandId, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				byte[] commandPayload = null;

				// Connect payload: lock number byte, type byte, then the ASCII text of the MAC
				// address.
				if (commandId == CommandId.ConnectToLock)
				{
					var tstLockNumber = new byte[] { (byte)tstLock.Number };
					var tstLockType = new byte[] { (byte)tstLock.SelectedType.GetValue() };
					var macAddress = Encoding.ASCII.GetBytes(tstLock.MacAddress.GetValue().ToString());

					commandPayload = tstLockNumber.Concat(tstLockType).Concat(macAddress).ToArray();
				}

				// Status and unlock requests carry only the lock number byte.
				if (commandId == CommandId.UpdateLockStatus || commandId == CommandId.UnlockLock)
				{
					commandPayload = new byte[] { (byte)tstLock.Number };
				}

				// Password change: number byte, then the current and new passwords as ASCII,
				// joined with no separator or length field.
				if (commandId == CommandId.LockPasswordChange)
				{
					var tstLockNumber = new byte[] { (byte)tstLock.Number };
					var currentPassword = Encoding.ASCII.GetBytes(tstLock.PasswordModel.CurrentPassword);
					var newPassword = Encoding.ASCII.GetBytes(tstLock.PasswordModel.NewPassword);

					commandPayload = tstLockNumber.Concat(currentPassword).Concat(newPassword).ToArray();
				}

				// Any other commandId passes a null payload to the factory.
				var executeLockCommandResult = await _commandFactory
					.CreateCommand(commandId, commandPayload).ToTaskResult("Invalid command")
					.OnSuccess(command => Link.WriteAsync(command, cancellationToken)
						.OnSuccess(() => AdvancedReadInternal(command, cancellationToken))
						.OnSuccess(response => TstLockCommandsResponseParser.GetValue(response))).ConfigureAwait(false);
				
				if (executeLockCommandResult.IsFailure)
				{
					Log.Error(executeLockCommandResult.Error);
				}

				return executeLockCommandResult;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Uploads fileBytes as ExpectedDataPackets numbered chunks of PayloadChunkSize bytes. Most
		/// chunks are written without waiting for a reply. Every packetsBeforeAck-th packet, and
		/// the last one, go through HandleUploadingAck and wait for the device's ACK/NACK. This
		/// method does not take the semaphore; the helpers it calls take it for each packet.
		/// </summary>
		public async Task<Result> HandleFileDataSending(byte[] fileBytes, FileUploadInfo uploadInfo, CancellationToken cancellationToken)
		{
			int offset = 0;
			// Zero means the device wants only one ACK, after the last packet. For example, with
			// ExpectedDataPackets 10 and NumberOfPacketsBeforeAck 4, packets 4, 8 and 10 wait for
			// a reply.
			var packetsBeforeAck = uploadInfo.NumberOfPacketsBeforeAck == 0 ? uploadInfo.ExpectedDataPackets : uploadInfo.NumberOfPacketsBeforeAck;

			for (var packetNumber = 1; packetNumber <= uploadInfo.ExpectedDataPackets; packetNumber++)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return Result.Fail("File uploading was cancelled");
				}

				// Packet numbers count from 1. HostToNetworkOrder combined with
				// BitConverter.GetBytes in SendPacketToDevice puts the number on the wire in
				// big-endian order whatever the host's byte order.
				var currentPacket = IPAddress.HostToNetworkOrder(packetNumber);
				Messenger.Instance.Send(new CertificateUploadingChunkEventArgs(packetNumber, (int)uploadInfo.ExpectedDataPackets));

				// Packets that are neither last nor a multiple of packetsBeforeAck are written
				// without reading any reply.
				if (packetNumber != uploadInfo.ExpectedDataPackets && packetNumber % packetsBeforeAck != 0)
				{
					var bytesToTake = DetermineBytesToTake(fileBytes.Length, offset, uploadInfo.PayloadChunkSize);

					var result = await SendPacketToDevice(currentPacket, fileBytes.Skip(offset).Take(bytesToTake).ToArray(), cancellationToken).ConfigureAwait(false);
					
					if (result.IsFailure)
					{
						return result;
					}
				}
				else
				{
					var ackResult = await HandleUploadingAck(fileBytes, uploadInfo, currentPacket, offset, cancellationToken).ConfigureAwait(false);
					if (ackResult.IsFailure)
					{
						return ackResult;
					}
				}

				// The offset moves by a full chunk each time. Only the final slice is shortened,
				// by DetermineBytesToTake.
				offset += uploadInfo.PayloadChunkSize;
			}

			return Result.Ok();
		}

		/// <summary>
		/// Size of the next slice. For example, a 1000-byte file with 256-byte chunks at offset 768
		/// leaves 232 bytes, so 232 is taken.
		/// </summary>
		private static int DetermineBytesToTake(int dataLength, int currentOffset, int chunkSize)
		{
			var remainingBytes = dataLength - currentOffset;
			return remainingBytes > chunkSize ? chunkSize : remainingBytes;
		}

		/// <summary>
		/// Sends the packet at offset and waits for a reply, then acts on its return code. Ok and
		/// Ack succeed, Nack resends the packet the device asks for, and DataError or any other
		/// code ends the upload as a failure.
		/// </summary>
		private async Task<Result> HandleUploadingAck(byte[] fileBytes, FileUploadInfo uploadInfo, int packetNumber, int offset, CancellationToken cancellationToken)
		{
			Log.Info("Handling uploading ACK from device");
			
			// packetNumber arrives already converted by HostToNetworkOrder and is passed on
			// unchanged.
			var bytesToTake = DetermineBytesToTake(fileBytes.Length, offset, uploadInfo.PayloadChunkSize);

			var bytes = new byte[bytesToTake];
			Array.Copy(fileBytes, offset, bytes, 0, bytesToTake);

			var packageResult = await SendPacketToDevice(packetNumber, bytes, cancellationToken, true).ConfigureAwait(false);
			if (packageResult.IsFailure)
			{
				return Result.Fail(packageResult.Error);
			}

			var ackNackInfo = packageResult.Value;
			// The cast byte values of CertificateDataErrorCodes are compared with the raw return
			// code.
			switch (ackNackInfo.ReturnCode)
			{
				case (byte)CertificateDataErrorCodes.Ok:
				case (byte)CertificateDataErrorCodes.Ack:
					return Result.Ok();
				// Only the one packet named in the NACK is resent, and its reply is not checked
				// for a further NACK.
				case (byte)CertificateDataErrorCodes.Nack:
					var resendRequestedPacketResult = await ResendRequestedPacket(fileBytes, uploadInfo.PayloadChunkSize, ackNackInfo.PacketNumberToResend, cancellationToken).ConfigureAwait(false);
					return resendRequestedPacketResult.IsSuccess ?
						Result.Ok() :
						Result.Fail(resendRequestedPacketResult.Error);
				// A DataError reply ends the upload as a failure without retrying.
				case (byte)CertificateDataErrorCodes.DataError:
					return Result.Fail("Device returned DATA_ERROR as file data ACK/NACK. Uploading is finished, however, unsuccessfully");
				default:
					return Result.Fail($"Device returned unexpected code as file data ACK/NACK. Code number: {ackNackInfo.ReturnCode}");
			}
		}

		/// <summary>
		/// Payload is the 4-byte packet number followed by the chunk data. With expectingAck the
		/// reply is parsed into FileDataAckNackInfo; without it nothing is read, and a placeholder
		/// (0, 0) is returned.
		/// </summary>
		private async Task<Result<FileDataAckNackInfo>> SendPacketToDevice(int currentPacket, byte[] data, CancellationToken cancellationToken, bool expectingAck = false)
		{
			// The caller has already converted the number with HostToNetworkOrder, so these bytes
			// come out big-endian.
			byte[] currentPacketBytes = BitConverter.GetBytes(currentPacket);

			byte[] payload = new byte[currentPacketBytes.Length + data.Length];
			Buffer.BlockCopy(currentPacketBytes, 0, payload, 0, currentPacketBytes.Length);
			// The data offset is 4 because an int always takes 4 bytes in currentPacketBytes.
			Buffer.BlockCopy(data, 0, payload, 4, data.Length);

			if (expectingAck)
			{
				return await ExecuteAdvancedCommandWithResponse(CommandId.FileDataPacket, payload, cancellationToken)
					.OnSuccess(advancedResponse => new FileDataAckNackPacketParser(advancedResponse).GetValue()).ConfigureAwait(false);
			}
			else
			{
				// Write-only path: the packet goes out and the next packet can follow at once.
				var result = await ExecuteAdvancedCommandWithoutReading(CommandId.FileDataPacket, payload, cancellationToken).ConfigureAwait(false);

				return result.IsSuccess ?
					Result.Ok(new FileDataAckNackInfo(0, 0)) :
					Result.Fail<FileDataAckNackInfo>(result.Error);
			}
		}

		/// <summary>
		/// Resends one packet by its 1-based id without waiting for an ACK.
		/// </summary>
		private Task<Result<FileDataAckNackInfo>> ResendRequestedPacket(byte[] fileBytes, int chunkSize, int packetId, CancellationToken cancellationToken)
		{
			Log.Info($"Resending packet number {packetId}");

			// Packet ids start at 1, so with 256-byte chunks packet 3 starts at byte 512.
			int startFrom = chunkSize * (packetId - 1);
			var bytesToTake = DetermineBytesToTake(fileBytes.Length, startFrom, chunkSize);

			byte[] bytes = new byte[bytesToTake];
			Array.Copy(fileBytes, startFrom, bytes, 0, bytesToTake);
			return SendPacketToDevice(IPAddress.HostToNetworkOrder(packetId), bytes, cancellationToken);
		}

		/// <summary>
		/// Downloads a file from the device. One request gives a DownloadItem that says how many
		/// chunks follow, then each chunk is read and added to it. A CaptureChunkEventArgs progress
		/// event counts chunks from 1.
		/// </summary>
		public async Task<Result<DownloadItem>> DownloadFileFromPath(string filePath, CancellationToken cancellationToken, bool shouldReceiveAdditionalResponses = false)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			var fileManagement = new FileManagement(
					FileManagementCommand.DownloadFile,
					new FileManagementParameter(
						FileManagementRequestParameter.RequestingPath, FileManagementParameterValue<string>.Create(filePath)));
			try
			{
				// Download replies may be slow, so the request carries a 240000 ms reply timeout,
				// which also applies to every chunk read.
				var command = _commandFactory
					.CreateCommand(CommandId.FileManagementRequest, fileManagement.ToBytes(), 240000)
					.ToResult("Invalid command");

				if (command.IsFailure)
				{
					return Result.Fail<DownloadItem>(command.Error);
				}
				var downloadCommand = command.Value;

				// shouldReceiveAdditionalResponses selects which reply format GetDownloadItem
				// expects.
				var downloadItemResult = await GetDownloadItem(downloadCommand, cancellationToken, shouldReceiveAdditionalResponses).ConfigureAwait(false);
				if (downloadItemResult.IsFailure)
				{
					return Result.Fail<DownloadItem>(downloadItemResult.Error);
				}

				var downloadItem = downloadItemResult.Value;

				Log.Info($"Waiting for {downloadItem.ExpectedChunkCount} chunks");

				// Chunks are read one after another without writing anything new; the request is
				// sent only once. Cancellation is checked before each chunk.
				for (int i = 0; i < downloadItem.ExpectedChunkCount; i++)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						return Result.Fail<DownloadItem>("Capture dump canceled");
					}

					var statusMessageParams = new CaptureChunkEventArgs(i + 1, (int)downloadItem.ExpectedChunkCount);
					Messenger.Instance.Send(statusMessageParams);
					Log.Debug($"Reading chunk: {i}");
					// Each chunk is awaited as a FileManagementCommand reply and parsed with
					// FileDownloadChunkParser; a single failed chunk fails the whole download.
					var chunkResult = await AdvancedReadInternal(downloadCommand, ResponseId.FileManagementCommand, cancellationToken)
					.OnSuccess(response => new FileDownloadChunkParser(response).GetValue())
					.ConfigureAwait(false);

					if (chunkResult.IsFailure)
					{
						return Result.Fail<DownloadItem>(chunkResult.Error);
					}

					downloadItem.AddChunk(chunkResult.Value);
				}
				return Result.Ok(downloadItem);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends the download request and turns the device's answer into a DownloadItem, either
		/// from a direct acknowledgement or from exactly one extra response.
		/// </summary>
		private async Task<Result<DownloadItem>> GetDownloadItem(AdvancedCommand downloadCommand, CancellationToken cancellationToken, bool shouldReceiveAdditionalResponses)
		{
			// Simple form: one reply with id CertificateSaveCommand goes straight to
			// FileDownloadAckParser.
			if (!shouldReceiveAdditionalResponses)
			{
				return await Link
				.WriteAsync(downloadCommand, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(downloadCommand, ResponseId.CertificateSaveCommand, cancellationToken))
					.OnSuccess(response => new FileDownloadAckParser(response).GetValue()).ConfigureAwait(false);
			}
			
			// Extended form: the first reply announces extra responses, and exactly one is
			// required. None, several, or a null list all give a failure.
			var additionalResponsesResult = await GetAdditionalResponses(downloadCommand, ResponseId.FileManagementRequestResponse, cancellationToken).ConfigureAwait(false);
			if (additionalResponsesResult.IsFailure)
			{
				return Result.Fail<DownloadItem>(additionalResponsesResult.Error);
			}

			var additionalResponsesList = additionalResponsesResult.Value;
			return additionalResponsesList == null || additionalResponsesList.Count != 1 ?
				Result.Fail<DownloadItem>("Additional responses to download command are either null or there are more of those than exepcted") :
				new FileDownloadAckParser(additionalResponsesList[0]).GetValue();
		}

		/// <summary>
		/// Sends a single status byte after a download: 0 when isSuccess is true, 3 otherwise. No
		/// reply is read.
		/// </summary>
		public async Task<Result> SendDownloadCompletedAck(bool isSuccess, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				return await _commandFactory
				.CreateCommand(CommandId.FileFolderDataAckNack, new byte[] { isSuccess ? (byte)0 : (byte)3 })
				.ToTaskResult("Invalid command")
				.OnSuccess(command => Link.WriteAsync(command, cancellationToken)).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends a RemoveFile request for path and parses the acknowledgement with
		/// FileDeleteAckParser.
		/// </summary>
		public async Task<Result> DeleteFilesFromDevice(string path, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var commandParameters = new FileManagement(
					FileManagementCommand.RemoveFile,
					new FileManagementParameter(
						FileManagementRequestParameter.RequestingPath, FileManagementParameterValue<string>.Create(path)));

				var executeActionResult = _commandFactory
					.CreateCommand(CommandId.FileManagementRequest, commandParameters.ToBytes())
					.ToResult("InvalidCommand");

				Log.Info("Parsing ACK to delete request");

				var result = await Link
					.WriteAsync(executeActionResult.Value, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(executeActionResult.Value, ResponseId.CertificateSaveCommand, cancellationToken))
					.ConfigureAwait(false);

				// A failed exchange is returned as it is; otherwise the parser decides the
				// outcome.
				return result.IsFailure ? result : new FileDeleteAckParser(result.Value).GetValue();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Asks the device to send one chunk of a download again and parses the single chunk that
		/// comes back, with a 30000 ms reply timeout.
		/// </summary>
		public async Task<Result<DownloadChunk>> CaptureDump(int missingChunk, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				Log.Debug($"Repeating chunk: {missingChunk}");

				// Payload: the byte 2, then the chunk number as four bytes from
				// EndianBitConverter.
				var payload = new byte[5];
				payload[0] = 2;
				Buffer.BlockCopy(EndianBitConverter.GetBytes(missingChunk), 0, payload, 1, 4);

				return await _commandFactory
				.CreateCommand(CommandId.FileFolderDataAckNack, payload, SerialPortReadRecordsTimeout)
				.ToTaskResult("Invalid command")
				.OnSuccess(command =>
					Link.WriteAsync(command, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command, ResponseId.FileManagementCommand, cancellationToken)
					.OnSuccess(response => new FileDownloadChunkParser(response).GetValue())))
				.ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Writes command, reads a reply with expectedResponseId, takes the count of extra
		/// responses from it, and then reads that many responses with the command's own expected
		/// id. This method does not take the semaphore, so its callers hold it.
		/// </summary>
		private async Task<Result<List<AdvancedResponse>>> GetAdditionalResponses(AdvancedCommand command, ResponseId expectedResponseId, CancellationToken cancellationToken)
		{
			var additionalResponsesResult = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command, expectedResponseId, cancellationToken))
					.OnSuccess(x => x.ToAdditionalResponsesCount(expectedResponseId))
					.ConfigureAwait(false);

			if (additionalResponsesResult.IsFailure)
			{
				return Result.Fail<List<AdvancedResponse>>(additionalResponsesResult.Error);
			}

			// The list capacity is preset to count. Any failed read returns at once and drops the
			// responses already read.
			int count = additionalResponsesResult.Value;
			var responses = new List<AdvancedResponse>(count);

			Log.Debug($"Expected packets: {count}");
			for (int i = 0; i < count; i++)
			{
				var read = await AdvancedReadInternal(command, cancellationToken).OnSuccess((response) => responses.Add(response)).ConfigureAwait(false);
				if (read.IsFailure)
				{
					return Result.Fail<List<AdvancedResponse>>(read.Error);
				}
			}

			return Result.Ok(responses);
		}

		/// <summary>
		/// Forwards to the shared factory, so only commands created after this call are affected.
		/// </summary>
		public void UpdateProtocolVersion(Version protocolVersion)
		{
			_commandFactory.UpdateProtocolVersion(protocolVersion);
		}

		public void UpdateStatusProtocolFeatures(StatusProtocolFeatures statusProtocolFeatures)
		{
			_commandFactory.UpdateStatusProtocolFeatures(statusProtocolFeatures);
		}

		/// <summary>
		/// Requests the login list ids and hands the LoginListIds reply to
		/// LogInListResponseHandler. This method does not wait on _semaphore.
		/// </summary>
		public async Task<Result<ICollection<ulong>>> GetLogInIds(CancellationToken cancellationToken)
		{
			var commandResult = _commandFactory.CreateCommand(CommandId.RequestLoginListIds);

			if(commandResult.HasNoValue)
			{
				return Result.Fail<ICollection<ulong>>("Error creating RequestLoginListIds command.");
			}

			var command = commandResult.Value;

			// The write result is not checked; a failed write shows up when the read that follows
			// fails.
			await Link.WriteAsync(command, cancellationToken);
			var advancedResponseResult = await AdvancedReadInternal(command, ResponseId.LoginListIds, cancellationToken);

			if (advancedResponseResult.IsFailure)
			{
				return Result.Fail<ICollection<ulong>>("Error creating RequestLoginListIds command.");
			}

			var advancedResponse = advancedResponseResult.Value;
			// The handler decides how the reply payload becomes the id collection.
			return LogInListResponseHandler.HandleResponse(advancedResponse);
		}

		/// <summary>
		/// Sends the exit command up to three times in a row, with no pause between tries. It
		/// succeeds as soon as a reply contains ExitTranspModeCommand.Response.
		/// </summary>
		public async Task<Result> ExitBlueNrgTranspMode(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = ExitTranspModeCommand.Default;
				var result = Result.Fail<Response>("Failed to exit transparent mode");
				// Read failures and replies without the expected text both lead to another try.
				for (var i = 0; i < 3; i++)
				{
					result = await Link
						.WriteAsync(command, cancellationToken)
						.OnSuccess(() => ResultTimeoutExtension
							.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Exit transparent mode timeout", cancellationToken)
							.ToResult("Failed to exit transparent mode"))
						.ConfigureAwait(false);

					if (result.IsSuccess && result.Value.Text.Contains(ExitTranspModeCommand.Response))
					{
						return Result.Ok();
					}
				}
				
				// After three tries, the last read error is reported if there was one. Otherwise
				// the generic message is reported, because the last reply arrived but did not
				// contain the expected text.
				return Result.Fail(result.IsFailure ? result.Error : "Failed to exit transparent mode");
			}
			finally
			{
				_semaphore.Release();
			}
		}

		#endregion
		#region private_methods

		/// <summary>
		/// Creates a command with a payload, writes it and waits for one valid reply with the
		/// expected id, while holding the semaphore. Only success or failure is kept.
		/// </summary>
		private async Task<Result> ExecuteAdvancedCommand(CommandId commandId, byte[] payloadBytes, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				return await _commandFactory
				.CreateCommand(commandId, payloadBytes)
				.ToTaskResult("Invalid command")
				.OnSuccess(command =>
					Link.WriteAsync(command, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command, cancellationToken))).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Same as the overload above without a payload. A timeoutOverride of 0 leaves the reply
		/// timeout at Timeout.
		/// </summary>
		private async Task<Result> ExecuteAdvancedCommand(CommandId commandId, CancellationToken cancellationToken, int timeoutOverride = 0)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
			return await _commandFactory.CreateCommand(commandId, timeoutOverride)
					.ToTaskResult("Invalid command")
					.OnSuccess(command => Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command, cancellationToken))).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Write-only variant used for file data packets; no reply is read.
		/// </summary>
		private async Task<Result> ExecuteAdvancedCommandWithoutReading(CommandId commandId, byte[] payloadBytes, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				return await _commandFactory
					.CreateCommand(commandId, payloadBytes)
					.ToTaskResult("InvalidCommand")
					.OnSuccess(command => Link.WriteAsync(command, cancellationToken)).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Returns the payload of the single reply so callers can check it byte by byte.
		/// </summary>
		private async Task<Result<byte[]>> ExecuteAdvancedCommandGetPayload(CommandId commandId, CancellationToken cancellationToken, int timeoutOverride = 0)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var result = await _commandFactory
					.CreateCommand(commandId, timeoutOverride)
					.ToTaskResult("Invalid command")
					.OnSuccess(command => Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(async () => await AdvancedReadInternal(command, cancellationToken))).ConfigureAwait(false);

				return result.IsSuccess ? Result.Ok(result.Value.Payload) : Result.Fail<byte[]>(result.Error);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Same as ExecuteAdvancedCommandGetPayload, but sends payload with the command.
		/// </summary>
		private async Task<Result<byte[]>> ExecuteAdvancedCommandWithPayload(CommandId commandId, byte[] payload, CancellationToken cancellationToken, int timeoutOverride = 0)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var result = await _commandFactory
					.CreateCommand(commandId, payload, timeoutOverride)
					.ToTaskResult("Invalid command")
					.OnSuccess(command => Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => AdvancedReadInternal(command, cancellationToken))).ConfigureAwait(false);

				return result.IsSuccess ? Result.Ok(result.Value.Payload) : Result.Fail<byte[]>(result.Error);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Convenience overload: timeoutOverride 0, so the reply waits Timeout.
		/// </summary>
		private Task<Result<AdvancedResponse>> ExecuteAdvancedCommandWithResponse(CommandId commandId, byte[] payloadBytes, CancellationToken cancellationToken)
		{
			return ExecuteAdvancedCommandWithResponse(commandId, payloadBytes, 0, cancellationToken);
		}

		/// <summary>
		/// Returns the whole AdvancedResponse, including its ResponseId and payload, for callers
		/// that parse it themselves.
		/// </summary>
		private async Task<Result<AdvancedResponse>> ExecuteAdvancedCommandWithResponse(CommandId commandId, byte[] payloadBytes, int timeoutOverride, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				return await _commandFactory
				.CreateCommand(commandId, payloadBytes, timeoutOverride)
				.ToTaskResult("Invalid command")
				.OnSuccess(command => Link
				.WriteAsync(command, cancellationToken)
				.OnSuccess(() => AdvancedReadInternal(command, cancellationToken))).ConfigureAwait(false);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Reads one reply and expects the command's own ExpectedResponseId.
		/// </summary>
		private Task<Result<AdvancedResponse>> AdvancedReadInternal(AdvancedCommand command, CancellationToken cancellationToken)
		{
			return AdvancedReadInternal(command, command.ExpectedResponseId, cancellationToken);
		}

		/// <summary>
		/// Wraps one expected id in an array for the core overload.
		/// </summary>
		private Task<Result<AdvancedResponse>> AdvancedReadInternal(AdvancedCommand command, ResponseId expected, CancellationToken cancellationToken)
		{
			return AdvancedReadInternal(command, new[] { expected }, cancellationToken);
		}

		/// <summary>
		/// Core advanced read. Link.ReadAsync filters by the command's protocol and request ids,
		/// the reply must match one of the expected ids, and it must pass IsValid. A reply that
		/// fails IsValid gives "CRC".
		/// </summary>
		private Task<Result<AdvancedResponse>> AdvancedReadInternal(AdvancedCommand command, ResponseId[] expected, CancellationToken cancellationToken)
		{
			// For example, a command with TimeoutOverride 240000 waits that long, while one with 0
			// waits Timeout, which is 10000 on a serial manager.
			int timeout = command.TimeoutOverride > 0 ? command.TimeoutOverride : Timeout;
			// When the first expected id is Ack the error reads "Failed to read records.";
			// otherwise it lists the expected ids joined by commas.
			var errorMessage = expected[0].ToString() == ResponseId.Ack.ToString("G")
				? $"Failed to read records."
				: $"Failed to get {string.Join(",", expected)}";

			// ExecuteWithTimeout limits the read to timeout ms and still honours
			// cancellationToken. An empty read becomes errorMessage.
			return ResultTimeoutExtension.ExecuteWithTimeout(
				token => Link
					.ReadAsync(command.ProtocolId, command.RequestId, token), timeout, "Read timeout", cancellationToken)
					.ToResult(errorMessage)
					.OnSuccess(response => response.ToAdvancedResponse(expected))
					.OnSuccess(advancedResponse => advancedResponse.IsValid
						? Result.Ok(advancedResponse)
						: Result.Fail<AdvancedResponse>("CRC"));
		}

		#endregion
		#region ble

		/// <summary>
		/// Bluetooth control commands are text commands. Each one is read up to the single byte 13
		/// and parsed by GetBluetoothControlInfo; this one passes "255" as its argument.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> EnableDiscoverable(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				// BluetoothControlCommand.Create builds the text command from the enum value and
				// the optional argument.
				var command = BluetoothControlCommand.Create(BtScan.EnableDiscoverable, "255");

				var result = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to control bluetooth"))
					.OnSuccess((Response response) => GetBluetoothControlInfo(response))
					.ToResult("Failed to get response")
					.ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Starts a scan. The same write, read and parse pattern is used as for EnableDiscoverable.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> StartScan(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtScan.StartScan);

				var result = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to control bluetooth"))
					.OnSuccess((Response response) => GetBluetoothControlInfo(response))
					.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Stops a scan the device is running.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> StopScan(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtScan.StopScan);

				var result = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to control bluetooth"))
					.OnSuccess((Response response) => GetBluetoothControlInfo(response))
					.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Asks for the current scan state and returns it as parsed from the reply.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> GetScanState(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtScan.GetScanState);

				var result = await Link
					.WriteAsync(command, cancellationToken)
					.OnSuccess(() => ResultTimeoutExtension
					.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken).ToResult("Failed to control bluetooth"))
					.OnSuccess((Response response) => GetBluetoothControlInfo(response))
					.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Lists discovered devices through the BtCtrl group of commands.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> GetDiscoveredList(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);

			try
			{
				var command = BluetoothControlCommand.Create(BtCtrl.GetDiscovered);

				var result = await Link
				.WriteAsync(command, cancellationToken)
				.OnSuccess(() => ResultTimeoutExtension
				.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken)
				.ToResult("Failed to control bluetooth"))
				.OnSuccess((Response response) => GetBluetoothControlInfo(response))
				.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Lists paired devices; the reply is parsed like the other Bluetooth control replies.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> GetPairedList(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtCtrl.GetPaired);

				var result = await Link
				.WriteAsync(command, cancellationToken)
				.OnSuccess(() => ResultTimeoutExtension
				.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken)
				.ToResult("Failed to control bluetooth"))
				.OnSuccess((Response response) => GetBluetoothControlInfo(response))
				.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Starts pairing with the device at address, which is sent as the command argument.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> StartPairing(string address, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtPair.StartPairingByAddress, address);

				var result = await Link
				.WriteAsync(command, cancellationToken)
				.OnSuccess(() => ResultTimeoutExtension
				.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken)
				.ToResult("Failed to control bluetooth"))
				.OnSuccess((Response response) => GetBluetoothControlInfo(response))
				.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Asks how far pairing has progressed.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> GetPairingStatus(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtPair.GetPairingStatus);

				var result = await Link
				.WriteAsync(command, cancellationToken)
				.OnSuccess(() => ResultTimeoutExtension
				.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken)
				.ToResult("Failed to control bluetooth"))
				.OnSuccess((Response response) => GetBluetoothControlInfo(response))
				.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sends pin as the argument of the EnterPin command.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> EnterPin(string pin, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtPair.EnterPin, pin);

				var result = await Link
				.WriteAsync(command, cancellationToken)
				.OnSuccess(() => ResultTimeoutExtension
				.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken)
				.ToResult("Failed to control bluetooth"))
				.OnSuccess((Response response) => GetBluetoothControlInfo(response))
				.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Clears every paired device in one command.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> ClearAllPairedList(CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtCtrl.ClearAllPaired);

				var result = await Link
				.WriteAsync(command, cancellationToken)
				.OnSuccess(() => ResultTimeoutExtension
				.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken)
				.ToResult("Failed to control bluetooth"))
				.OnSuccess((Response response) => GetBluetoothControlInfo(response))
				.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Clears only the paired device at address.
		/// </summary>
		public async Task<Result<BluetoothControlInfo>> ClearPairedByAddress(string address, CancellationToken cancellationToken)
		{
			await _semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				var command = BluetoothControlCommand.Create(BtCtrl.ClearPairedByAddress, address);

				var result = await Link
				.WriteAsync(command, cancellationToken)
				.OnSuccess(() => ResultTimeoutExtension
				.ExecuteWithTimeout(token => Link.ReadAsync(token, new byte[] { 13 }), Timeout, "Timeout", cancellationToken)
				.ToResult("Failed to control bluetooth"))
				.OnSuccess((Response response) => GetBluetoothControlInfo(response))
				.ToResult("Failed to get response").ConfigureAwait(false);

				return result;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Shared parser that turns each Bluetooth control reply into a
		/// Maybe&lt;BluetoothControlInfo&gt;. The callers' ToResult turns an empty Maybe into
		/// "Failed to get response".
		/// </summary>
		private static Maybe<BluetoothControlInfo> GetBluetoothControlInfo(Response response)
			=> response.ToResult().OnSuccess((Response responseDefault) => BluetoothControlResponse.GetResponseValues(responseDefault));
		#endregion
    }
}

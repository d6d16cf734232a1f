/*
 * Keeps an external proxy service set to one of two packet-translation modes, Calviria repeater
 * swapping or none, and retries over a WCF channel until a call goes through.
 * ConfigureCalviriaSettings and DisableProxy each record the wanted mode and arguments, clear
 * haveArgumentsBeenSet, open a channel, make one service call and set the flag only if that call
 * returned. A 4-second timer re-runs whichever mode is targeted, using the stored arguments, while
 * the flag is clear, and does nothing once it is set. Failures go through log, which limits how
 * often repeated error lines are written.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.Timers;
using FileLogLib;
using WCF_IPProxyService;

namespace TurboVUi
{
    public class IpProxyServiceController
    {
        public enum ProxyType
        {
            /// <summary>
            /// CalviriaRepeater is the field default, but the constructor switches the target to
            /// None straight away.
            /// </summary>
            CalviriaRepeater, None,
        }

        /// <summary>
        /// Set only after the service call returned; while false, each timer tick repeats the last
        /// requested configuration.
        /// </summary>
        private bool haveArgumentsBeenSet = false;
        private readonly Timer timer;

        /// <summary>
        /// Stored by ConfigureCalviriaSettings so timer retries can replay the same arguments; they
        /// are read only when the target is CalviriaRepeater, which that same call selects.
        /// </summary>
        private IPAddress repeaterIp;
        private IPAddress secondGwIp;
        private CalviriaProxySlot slot;

        private ProxyType proxytype = ProxyType.CalviriaRepeater;
        private ProxyType TargetProxyType
        {
            get { return proxytype; }
            set
            {
                // Re-arming firstcall on a real change means the first failure under a new mode is
                // logged at once instead of waiting out the throttle period.
                if(proxytype != value)
                    firstcall = true;
                proxytype = value;
            }
        }
        private bool firstcall = true;
        
        private readonly TimeSpan logFrequency = TimeSpan.FromSeconds(20);
        private TimeSpan timeSinceLog = TimeSpan.Zero;

        /// <summary>
        /// Constructor
        /// </summary>
        public IpProxyServiceController()
        {
            // Starts by targeting "no translation", so the timer keeps disabling the proxy until a
            // Calviria configuration is given.
            TargetProxyType = ProxyType.None;
            haveArgumentsBeenSet = false;
            // The interval is in milliseconds; log also adds this interval per failure as its
            // measure of elapsed time.
            timer = new Timer(4000);
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        /// <summary>
        /// No more retries (the gateway stops).
        /// </summary>
        public void Stop()
        {
            timer.Stop();
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Once a call has succeeded this does nothing, so the service is not reconfigured on
            // every tick.
            if(!haveArgumentsBeenSet)
            {
                if(TargetProxyType == ProxyType.CalviriaRepeater)
                    ConfigureCalviriaSettings(slot, repeaterIp, secondGwIp);
                else
                    DisableProxy();
            }
        }
        
        /// <summary>
        /// Disable any packet translation
        /// </summary>
        public void DisableProxy()
        {
            TargetProxyType = ProxyType.None;
            // Cleared before the attempt so that a failed disable leaves the timer retrying it.
            haveArgumentsBeenSet = false;
            try
            {

                var pipeFactory = new ChannelFactory<IProxyService>(ProxyServiceEndpoint.CreateBinding(), new EndpointAddress(ProxyServiceEndpoint.Address));
                var pipeProxy = pipeFactory.CreateChannel();
                pipeProxy.DisableAllProxies();
                // A net.tcp session left open holds the service from its other clients.
                pipeFactory.Close();
                haveArgumentsBeenSet = true;
            }
            catch(EndpointNotFoundException)
            {
                log("IpProxyServiceController.DisableProxy: Failed to disable proxy. Unable to access proxy service.");
            }
            catch(Exception ex)
            {
                log("IpProxyServiceController.DisableProxy: Failed to disable proxy. " + ex);
            }
            // A success restarts the throttle count, so the next failure waits a full period
            // unless the mode has changed.
            if(haveArgumentsBeenSet)
            {
                timeSinceLog = TimeSpan.Zero;
                FileLog.Debug("IpProxyServiceController.DisableProxy: Success disabling proxy.");
            }
        }

        /// <summary>
        /// Configure Calviria swapping settings
        /// </summary>
        /// <param name="thisGwSlot">Which GW_x IP is this server listening to?</param>
        /// <param name="repeaterIp">Target repeater IP</param>
        /// <param name="secondGwIp">The second GW IP to translate to</param>
        public void ConfigureCalviriaSettings(CalviriaProxySlot thisGwSlot, IPAddress repeaterIp, IPAddress secondGwIp)
        {
            // The null checks run before any field changes, so a rejected call leaves the earlier
            // target and stored arguments as they were.
            if(repeaterIp == null)
                throw new ArgumentNullException("repeaterIp");
            if(secondGwIp == null)
                throw new ArgumentNullException("secondGwIp");

            TargetProxyType = ProxyType.CalviriaRepeater;

            this.repeaterIp = repeaterIp;
            this.secondGwIp = secondGwIp;
            slot = thisGwSlot;
            haveArgumentsBeenSet = false;
            try
            {
                var pipeFactory = new ChannelFactory<IProxyService>(ProxyServiceEndpoint.CreateBinding(), new EndpointAddress(ProxyServiceEndpoint.Address));
                var pipeProxy = pipeFactory.CreateChannel();
                pipeProxy.ConfigureCalviriaProxy(thisGwSlot, repeaterIp, secondGwIp);
                pipeFactory.Close();
                haveArgumentsBeenSet = true;
            }
            catch(EndpointNotFoundException)
            {
                log("IpProxyServiceController.ConfigureCalviriaSettings: failed configure Calviria proxy settings. Unable to access proxy service. RepeaterIp=" + repeaterIp + ", GW2=" + secondGwIp + ", slot=" + slot);
            }
            catch(Exception ex)
            {
                log("IpProxyServiceController.ConfigureCalviriaSettings: failed configure Calviria proxy settings RepeaterIp=" + repeaterIp + ", GW2=" + secondGwIp + ", slot=" + slot + " " + ex);
            }
            if(haveArgumentsBeenSet)
            {
                timeSinceLog = TimeSpan.Zero;
                FileLog.Debug("IpProxyServiceController.ConfigureCalviriaSettings: Success configuring for Calviria: RepeaterIp=" + repeaterIp + " GW2=" + secondGwIp + ", slot=" + slot);
            }
        }

        private void log(string msg)
        {
            // Each failure adds one timer interval, 4 s, whether it came from a tick or a direct
            // call. After a logged failure the count runs 4, 8, 12, 16, 20, 24 s; only 24 exceeds
            // 20, so the sixth following failure is the next one written.
            timeSinceLog += TimeSpan.FromMilliseconds(timer.Interval);
            if(timeSinceLog > logFrequency || firstcall)
            {
                firstcall = false;
                timeSinceLog = TimeSpan.Zero;
                FileLog.Error(msg);
            }
        }
    }
}

/*
 * Binds a WinForms tree node to a communication link and drives round-robin polling of the
 * children under a hub node. A hub node's thread-pool timer sends the request of the first child
 * whose handler is an IRequest, then stops itself. Each reply on a child whose link is a Channel
 * in AUTO mode then requests the next such sibling and advances the parent's lastChannel. When no
 * sibling is left, the parent's timer is restarted, so a new round starts every interval
 * milliseconds. The node text combines the link name, title and state, and PacketReceived pushes
 * state changes to the UI thread through BeginInvoke.
 */
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Transport;
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace CYVENIA.Meteo.Container
{
    /// <summary>
    /// Класс установления и поддержания связи с портом.
    /// </summary>
    internal abstract class LinkTreeNode : TreeNode
    {
        /// <summary>
        /// Detaches the node from its link and stops its timer. The handler is closed and cleared,
        /// so a second call skips it. A hub link is closed as well, but a channel link is left
        /// open.
        /// </summary>
        public void Close()
        {
            // Unsubscribing first keeps later packets on this link from reaching PacketReceived
            // and sending new requests.
            link.PacketReceived -= PacketReceived;
            StopTimer();
            
            if (iHandler != null)
            {
                iHandler.Close();
                iHandler = null;
            }
            
            if (link is Hub)
            {
                ((Hub)link).Close();
            }
        }
        
        /// <summary>
        /// Set once in the constructor. PacketReceived and TimerCallback cast it, so it must be
        /// exactly a Channel or else a Hub.
        /// </summary>
        protected ILink link;      
        
        /// <summary>
        /// Polling addresses only child nodes whose handler is also an IRequest and skips the
        /// others.
        /// </summary>
        protected IHandler iHandler;

        protected IRequest request;

        /// <summary>
        /// On a hub node, this is the index in Nodes of the child polled last; a value equal to
        /// Nodes.Count means the round is over.
        /// </summary>
        protected int lastChannel = 0;
        /// <summary>
        /// Handles each PacketReceived event of the link. It first posts a UI update of the node
        /// state, then moves polling on: a Channel in AUTO mode polls its next sibling, a Hub in
        /// Regim 0 only reports errors, and a Hub in any other Regim polls its own next child.
        /// </summary>
        private void PacketReceived(object sender, ReceiveEventArgs e)
        {
            int channelIndex = 0;
            int errorState = 0;
            // Starts as the event-args type name and is replaced on the UI thread by the online
            // text or the exception message.
            string stateText = e.GetType().FullName;
            
            // The delegate runs later on the UI thread, so errorState and stateText read after this
            // call do not yet hold its results; the hub branch below usually sees errorState as 0.
            TreeView.BeginInvoke(new MethodInvoker(delegate ()
            {
                // Read inside the delegate, so it holds lastChannel as it is when the UI thread
                // runs, not when the packet arrived.
                channelIndex = lastChannel;
                
                try
                {
                    if (e.Packet != null)
                    {
                        // For a channel, a packet also marks the parent hub node as Online. The
                        // cast requires Parent to be a LinkTreeNode.
                        if (!(this.link is Hub))
                        {
                            stateText = "Онлайн " + ((LinkTreeNode)this.Parent).lastChannel.ToString();
                            
                            ((LinkTreeNode)Parent).State = "Online";
                        }
                        
                        // A null Packet leaves both this node and its parent unchanged.
                        this.State = "Онлайн";
                    }
                }
                catch (Exception ee)
                {
                    stateText = ee.Message + "-->LinkTreeNode";
                    
                    this.Error = ee.Message;
                    
                    errorState = 1;
                    
                    Console.WriteLine(string.Format("LinkTreeNodes Exception {0}.{1} [{2}]", DateTime.Now, DateTime.Now.Millisecond, sender));

                    // channelIndex indexes the child nodes, so it is checked against Nodes.Count
                    // before use; with one or no children nothing is marked.
                    if (this.Nodes.Count > 1 && channelIndex < this.Nodes.Count)
                    {
                        if (((LinkTreeNode)this.Nodes[channelIndex]).iHandler != null)
                        {
                            ((LinkTreeNode)this.Nodes[channelIndex]).Error = stateText;

                            Console.WriteLine(string.Format("LinkTreeNodes Chanell Exception {0}.{1} [{2}]", DateTime.Now, DateTime.Now.Millisecond, sender));
                        }

                    }
                }
            }
            ));
            ////////////////////////////////////////////////////////////////////
            /// Канал поймал пакет: нашел официанта
            ////////////////////////////////////////////////////////////////////
            if (this.link.GetType() == typeof(Channel))
            {
                // Reached only when link is exactly a Channel; a Channel subclass falls through to
                // the Hub branches below.
                Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                Console.WriteLine(string.Format(" LinkTreeNodes PacketReceived index {0:X} LINK {1} link {2}", ((LinkTreeNode)this.Parent).lastChannel, ((LinkTreeNode)this.Parent).link,this.link));

                // Only AUTO mode continues the round; in any other HubRegim the reply is only
                // logged and the parent's timer is left as it is.
                if (((Channel)this.link).HubRegim == (int)HubMode.AUTO)
                {
                    // The search starts from the parent's cursor, and the first increment skips
                    // the sibling that just answered. Example: with cursor 0 and four siblings,
                    // indexes 1, 2 and 3 are tried; if none has an IRequest handler, nextIndex
                    // reaches 4 and the round ends.
                    int nextIndex = ((LinkTreeNode)this.Parent).lastChannel;

                    IRequest nextRequest = null;
                    
                    if (nextIndex < this.Parent.Nodes.Count)
                    {
                        do
                        {
                            nextIndex++;

                            // Past the last sibling, the parent's cursor is set to Nodes.Count,
                            // its link timeout goes to 60000 and its timer restarts at interval,
                            // and TimerCallback then opens the next round.
                            if (nextIndex < this.Parent.Nodes.Count)
                            {
                                nextRequest = ((LinkTreeElement)this.Parent.Nodes[nextIndex]).iHandler as IRequest;
                            }
                            else
                            {
                                ((LinkTreeNode)this.Parent).lastChannel = nextIndex;
                                ((LinkTreeNode)this.Parent).link.SetTimeoutInterval(60000);
                                ((LinkTreeNode)this.Parent).ResetTimer();
                                Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                                Console.WriteLine(string.Format(" Больше ничего не нашли порт {0} канал {1} ", ((LinkTreeNode)this.Parent).link,this.link));
                                break;
                            }
                        } while (nextRequest == null);
                    }
                    else
                    {
                        // If the cursor is already at or past the end, the round ends here: the
                        // long timeout is set on this channel's link and the parent's timer is
                        // restarted.
                        link.SetTimeoutInterval(60000);
                        ((LinkTreeNode)this.Parent).ResetTimer();
                        Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                        Console.WriteLine(" Опрошенный канал был последним.");
                    }

                    if (nextRequest != null)
                    {
                        // The "MIN" packet is sent, unless Coefficient still equals
                        // double.MinValue; then the "MAX" packet is sent instead.
                        byte[] packet = nextRequest.Request["MIN"];

                        if (nextRequest.Coefficient == double.MinValue)
                        {
                            packet = nextRequest.Request["MAX"];
                        }

                        // Byte 1 carries the target index plus 49: index 0 gives 49 (0x31), index
                        // 2 gives 51 (0x33).
                        packet[1] = (byte)(nextIndex + 49);

                        Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                        Console.WriteLine(string.Format(" PreSend Packet from VirtualBlock index {0:X} device {1:X}", packet[2], packet[1]));

                        // The parent's cursor moves to nextIndex only after the write, so the next
                        // reply continues from the sibling just addressed.
                        link.IWrite(packet);
                        Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                        Console.WriteLine(string.Format(" PostSend Packet from VirtualBlock index {0:X} device {1:X}", packet[2], packet[1]));

                        ((LinkTreeNode)this.Parent).lastChannel = nextIndex;
                    }

                }
                else
                {
                    Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                    Console.WriteLine(string.Format(" ПОЛуЛевый PacketReceived index {0:X} ErrState {1:X} {2}", ((LinkTreeNode)this.Parent).lastChannel,errorState ,sender));
                }
            }

            



            ////////////////////////////////////////////////////////////////////
            /// Порт поймал ничей пакет
            ////////////////////////////////////////////////////////////////////
            else if (((Hub)link).Regim == 0)
            {
                // A hub in Regim 0 does not poll; it only shows the error text, and that too is
                // posted through BeginInvoke.
                if (errorState != 0)
                {
                    TreeView.BeginInvoke(new MethodInvoker(delegate ()
                    {
                        this.Error = stateText;
                      
                    }));
                }
            }
            else
            {
                Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                Console.WriteLine(string.Format(" Левый PacketReceived index {0:X} ErrStat {1:X} {2}  {3}",this.lastChannel, errorState,this.link,this.link));

                // A hub in any other Regim runs the same search over its own children, starting
                // after its own lastChannel, and restarts its own timer when it runs off the end.
                int nextIndex = 0;
                nextIndex = this.lastChannel;

                IRequest nextRequest = null;
                
                if (nextIndex < this.Nodes.Count)
                {
                    do
                    {
                        nextIndex++;

                        if (nextIndex < this.Nodes.Count)
                        {
                            nextRequest = ((LinkTreeNode)this.Nodes[nextIndex]).iHandler as IRequest;
                        }
                        else
                        {
                            this.link.SetTimeoutInterval(60000);
                            this.ResetTimer();
                            Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                            Console.WriteLine(" Больше ничего не нашли ");
                            break;

                           
                        }
                    } while (nextRequest == null);

                    if (nextRequest != null)
                    {
                        byte[] packet = nextRequest.Request["MIN"];

                        if (nextRequest.Coefficient == double.MinValue)
                        {
                            packet = nextRequest.Request["MAX"];
                        }

                        // Same encoding as for channels: child index plus 49 in byte 1.
                        packet[1] = (byte)(nextIndex + 49);





                        Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                        Console.WriteLine(string.Format(" PreSend Packet after TimeOut from VirtualBlock index {0:X} device {1:X}", packet[2], packet[1]));

                        this.link.IWrite(packet);
                        Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                        Console.WriteLine(string.Format(" PostSend Packet after TimeOut from VirtualBlock index {0:X} device {1:X}", packet[2], packet[1]));

                        this.lastChannel  =  nextIndex;
                    }
                }
                else
                {
                    // The cursor already points at or past the last child, so nothing is sent and
                    // the timer starts the next round.
                    this.link.SetTimeoutInterval(60000);
                    this.ResetTimer();
                    Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                    Console.WriteLine(" Опрошенный канал был последним.");
                }
            }
        }

        /// <summary>
        /// Shown after the link name by UpdateText; an empty title is left out.
        /// </summary>
        protected string title = "";

        protected string state = "";

        protected string Title
        {
            set
            {
                title = value;
                
                UpdateText();
            }
        }

        /// <summary>
        /// Shows the state in black. An unchanged value does nothing, so repeated online packets do
        /// not redraw the node.
        /// </summary>
        protected string State
        {
            set
            {
                if (value != state)
                {
                    state = value;
                    
                    this.ForeColor = Color.Black;
                    
                    UpdateText();
                }
            }
        }

        /// <summary>
        /// Writes the same state field as State, but in red. Because it compares against state, an
        /// error text equal to the current state keeps the old colour: after State "x", setting
        /// Error "x" leaves the node black.
        /// </summary>
        protected string Error
        {
            set
            {
                if (value != state)
                {
                    state = value;
                    
                    this.ForeColor = Color.Red;
                    UpdateText();
                }
            }
        }

        /// <summary>
        /// Builds "name: title: state" and drops empty parts: a link named P with no title and
        /// state Онлайн shows "P: Онлайн".
        /// </summary>
        private void UpdateText()
        {
            Text = link.Name;
            
            Text += title.Length > 0 ? String.Format(": {0}", title) : "";
            Text += state.Length > 0 ? String.Format(": {0}", state) : "";
        }
        /// <summary>
        /// Period of the poll timer in milliseconds, used by SetTimer and ResetTimer().
        /// </summary>
        protected int interval = 2000;
        
        /// <summary>
        /// Link timeout in milliseconds, set after each request from TimerCallback; a round that
        /// ends sets 60000 instead.
        /// </summary>
        protected int timeout = 2000;

        /// <summary>
        /// Created only by SetTimer; until then ResetTimer and StopTimer do nothing.
        /// </summary>
        private System.Threading.Timer timer;

        /// <summary>
        /// Subscribing makes the link's event hold this node until Close removes the handler.
        /// </summary>
        public LinkTreeNode(ILink link)
        {
            // Text and Name both start as the link name; Name is the key by which the node is
            // found in its parent's Nodes.
            Text = (this.link = link).Name;
            Name = Text;
            this.link.PacketReceived += PacketReceived;
        }

        /// <summary>
        /// A timer built with only a callback does not fire until Change is called, so ResetTimer
        /// starts it with due time and period both equal to interval.
        /// </summary>
        protected void SetTimer()
        {
            timer = new System.Threading.Timer(TimerCallback);
            
            ResetTimer();
        }
        
        protected void ResetTimer(int _interval)
        {
            if (timer != null)
                timer.Change(_interval, _interval);
        }

        protected void ResetTimer()
        {
            if (timer != null)
                timer.Change(interval, interval);
        }

        /// <summary>
        /// -1 is Timeout.Infinite, which pauses the timer; ResetTimer can start it again.
        /// </summary>
        protected void StopTimer()
        {
            if (timer != null)
                timer.Change(-1, -1);
        }

        /// <summary>
        /// Переодическа шлём запрос на поиск погоды  (работа в регимние "авто").
        /// </summary>
        private void TimerCallback(Object state)
        {
            // Runs on a thread-pool thread. It polls only when there are children and the hub is
            // in AUTO mode; the cast requires link to be a Hub.
            if (Nodes.Count > 0 && ((Hub)link).Regim == (uint)HubMode.AUTO)
            {
                // Each round restarts at child 0 and, unlike PacketReceived, checks that child
                // before moving on.
                lastChannel = 0;

                IRequest nextRequest = ((LinkTreeElement)Nodes[lastChannel]).iHandler as IRequest;

                while (nextRequest == null)
                {
                    lastChannel++;
                    
                    if (lastChannel < Nodes.Count)
                    {
                        nextRequest = ((LinkTreeElement)Nodes[lastChannel]).iHandler as IRequest;
                    }
                    else
                    {
                        // No child has an IRequest handler, so only the timeout is lengthened, and
                        // the timer keeps firing at interval.
                        link.SetTimeoutInterval(60000);
                        break;
                    }
                }

                if (nextRequest != null)
                {
                    // Pausing the timer hands the round to the replies: PacketReceived on the
                    // children sends the following requests and restarts this timer when the round
                    // ends.
                    StopTimer();

                    byte[] packet = nextRequest.Request["MIN"];

                    if (nextRequest.Coefficient == double.MinValue)
                    {
                        packet = nextRequest.Request["MAX"];
                    }

                    // Example: lastChannel 1 gives 50 (0x32).
                    packet[1] = (byte)(lastChannel + 49);

                    link.IWrite(packet);

                    // The chosen child's own lastChannel also records its index.
                    if (lastChannel < Nodes.Count)
                    {
                        ((LinkTreeNode)Nodes[lastChannel]).lastChannel = lastChannel;
                    }

                    Console.WriteLine();

                    Console.Write(string.Format(" {0}.{1} ", DateTime.Now, DateTime.Now.Millisecond));
                    Console.WriteLine(string.Format("TimerCallback send packet {0:X} chanell {1:X} ({2})",packet[2], packet[1], this.link));

                    link.SetTimeoutInterval(timeout);
                }
            }
        }
    }
}

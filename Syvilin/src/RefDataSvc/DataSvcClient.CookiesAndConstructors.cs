namespace RefDataSvc {

    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {

        /// <summary>
        /// Exposes the HTTP cookie store of the underlying channel so a session cookie set by one
        /// call can be sent on later calls. It only works when the binding carries an
        /// HttpCookieContainerBindingElement; otherwise the channel offers no
        /// IHttpCookieContainerManager.
        /// </summary>
        public System.Net.CookieContainer CookieContainer
        {
            get
            {
                // Asking InnerChannel for the property creates or opens access to the channel, so
                // reading this property before the client is configured fixes the channel with its
                // current settings.
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                // A null manager means the binding has no cookie support, which the getter reports
                // as null instead of throwing.
                if ((httpCookieContainerManager != null))
                {
                    return httpCookieContainerManager.CookieContainer;
                }
                else
                {
                    // Callers must treat null as "cookies not available", not as "no cookies yet";
                    // an empty container is returned when cookies are supported but none are
                    // stored.
                    return null;
                }
            }
            // Assigning replaces the whole container, so cookies held in the previous container
            // stop being sent unless the caller copies them across.
            set
            {
                // The manager is looked up again on every set rather than cached, so the result
                // always reflects the current inner channel.
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                // Unlike the getter, the setter refuses silently dropping the value and fails
                // loudly when the binding has no cookie support.
                if ((httpCookieContainerManager != null))
                {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else
                {
                    // This exception is thrown whenever the binding lacks the cookie binding
                    // element, so a configuration without it can read null but can never store a
                    // container.
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpC" +
                            "ookieContainerBindingElement.");
                }
            }
        }

        /// <summary>
        /// Uses the single endpoint for IDataSvc found in the application configuration;
        /// construction fails in the base class if none or more than one is configured.
        /// </summary>
        public DataSvcClient()
        {
        }

#if ENDPOINT_CONFIGURATION // .NET's WCF client reads no configuration file: no ClientBase(string, ...) constructors
        /// <summary>
        /// Selects a named endpoint from configuration, which lets one app hold several service
        /// addresses or bindings side by side.
        /// </summary>
        public DataSvcClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        /// <summary>
        /// Takes the binding from the named configuration entry but overrides its address with the
        /// given string, which must be a valid absolute URI.
        /// </summary>
        public DataSvcClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        /// <summary>
        /// Same as the string overload, but with an EndpointAddress already built, so identity or
        /// headers on that address are kept.
        /// </summary>
        public DataSvcClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
#endif
        
        /// <summary>
        /// Builds the client purely in code with no configuration file; to use the CookieContainer
        /// property the binding passed here must include the cookie binding element.
        /// </summary>
        public DataSvcClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

#if EVENTS_COPY // events on fields declared nowhere; DataSvcClient.DelegatesAndEvents.cs holds the events
        /// <summary>
        /// Raised when an asynchronous getUserByID call finishes. All the completion events below
        /// share one pattern: a custom add and remove that update the backing delegate field
        /// without taking a lock.
        /// </summary>
        public event System.EventHandler<getUserByIDCompletedEventArgs> getUserByIDCompleted {
            // The add loop reads the current delegate, builds a new combined delegate, and
            // publishes it only if no other thread changed the field meanwhile; on a lost race it
            // retries with the fresh value. Delegates are immutable, so a reader never sees a
            // half-built list.
            add {
                // The field is read once before the loop; each retry reuses the value
                // CompareExchange returned rather than reading the field again.
                System.EventHandler<getUserByIDCompletedEventArgs> handler = this.ds;
                System.EventHandler<getUserByIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    // Combining with a null value returns the existing list unchanged, and
                    // combining onto a null field yields just the new handler.
                    System.EventHandler<getUserByIDCompletedEventArgs> handler3 = ((System.EventHandler<getUserByIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    // CompareExchange writes handler3 only when the field still equals handler2,
                    // and always returns what the field held, which the loop compares to detect a
                    // race.
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ds, handler3, handler2);
                } while ((handler != handler2));
            }
            // Removal follows the same retry loop, so a concurrent add and remove can neither lose
            // a handler nor resurrect one.
            remove {
                System.EventHandler<getUserByIDCompletedEventArgs> handler = this.ds;
                System.EventHandler<getUserByIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    // Remove takes away only the last matching occurrence of value; a handler
                    // added twice must be removed twice, and removing one never added leaves the
                    // list unchanged.
                    System.EventHandler<getUserByIDCompletedEventArgs> handler3 = ((System.EventHandler<getUserByIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ds, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getUserByEmail call finishes; the accessors keep the same
        /// lock-free rules as getUserByIDCompleted.
        /// </summary>
        public event System.EventHandler<getUserByEmailCompletedEventArgs> getUserByEmailCompleted {
            add {
                System.EventHandler<getUserByEmailCompletedEventArgs> handler = this.dt;
                System.EventHandler<getUserByEmailCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getUserByEmailCompletedEventArgs> handler3 = ((System.EventHandler<getUserByEmailCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    // The loop ends as soon as the field still held the value this thread started
                    // from, meaning the swap took effect.
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dt, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getUserByEmailCompletedEventArgs> handler = this.dt;
                System.EventHandler<getUserByEmailCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getUserByEmailCompletedEventArgs> handler3 = ((System.EventHandler<getUserByEmailCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dt, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getUserByEmailPassword call finishes; the accessors use the
        /// same retry loop on the field du.
        /// </summary>
        public event System.EventHandler<getUserByEmailPasswordCompletedEventArgs> getUserByEmailPasswordCompleted {
            add {
                System.EventHandler<getUserByEmailPasswordCompletedEventArgs> handler = this.du;
                System.EventHandler<getUserByEmailPasswordCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getUserByEmailPasswordCompletedEventArgs> handler3 = ((System.EventHandler<getUserByEmailPasswordCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.du, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getUserByEmailPasswordCompletedEventArgs> handler = this.du;
                System.EventHandler<getUserByEmailPasswordCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getUserByEmailPasswordCompletedEventArgs> handler3 = ((System.EventHandler<getUserByEmailPasswordCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.du, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getUserByAffiliateCode call finishes; backing field dv.
        /// </summary>
        public event System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> getUserByAffiliateCodeCompleted {
            add {
                System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> handler = this.dv;
                System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> handler3 = ((System.EventHandler<getUserByAffiliateCodeCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dv, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> handler = this.dv;
                System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> handler3 = ((System.EventHandler<getUserByAffiliateCodeCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dv, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getUserByFBID call finishes; backing field dw.
        /// </summary>
        public event System.EventHandler<getUserByFBIDCompletedEventArgs> getUserByFBIDCompleted {
            add {
                System.EventHandler<getUserByFBIDCompletedEventArgs> handler = this.dw;
                System.EventHandler<getUserByFBIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getUserByFBIDCompletedEventArgs> handler3 = ((System.EventHandler<getUserByFBIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dw, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getUserByFBIDCompletedEventArgs> handler = this.dw;
                System.EventHandler<getUserByFBIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getUserByFBIDCompletedEventArgs> handler3 = ((System.EventHandler<getUserByFBIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dw, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getNonPremiumUsers call finishes; backing field dx.
        /// </summary>
        public event System.EventHandler<getNonPremiumUsersCompletedEventArgs> getNonPremiumUsersCompleted {
            add {
                System.EventHandler<getNonPremiumUsersCompletedEventArgs> handler = this.dx;
                System.EventHandler<getNonPremiumUsersCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getNonPremiumUsersCompletedEventArgs> handler3 = ((System.EventHandler<getNonPremiumUsersCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dx, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getNonPremiumUsersCompletedEventArgs> handler = this.dx;
                System.EventHandler<getNonPremiumUsersCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getNonPremiumUsersCompletedEventArgs> handler3 = ((System.EventHandler<getNonPremiumUsersCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dx, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getTotalUsersByAffiliateID call finishes; backing field dy.
        /// </summary>
        public event System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> getTotalUsersByAffiliateIDCompleted {
            add {
                System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> handler = this.dy;
                System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> handler3 = ((System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dy, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> handler = this.dy;
                System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> handler3 = ((System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dy, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous saveUser call finishes; backing field dz.
        /// </summary>
        public event System.EventHandler<saveUserCompletedEventArgs> saveUserCompleted {
            add {
                System.EventHandler<saveUserCompletedEventArgs> handler = this.dz;
                System.EventHandler<saveUserCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<saveUserCompletedEventArgs> handler3 = ((System.EventHandler<saveUserCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dz, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<saveUserCompletedEventArgs> handler = this.dz;
                System.EventHandler<saveUserCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<saveUserCompletedEventArgs> handler3 = ((System.EventHandler<saveUserCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dz, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous deleteUser call finishes; backing field ea.
        /// </summary>
        public event System.EventHandler<deleteUserCompletedEventArgs> deleteUserCompleted {
            add {
                System.EventHandler<deleteUserCompletedEventArgs> handler = this.ea;
                System.EventHandler<deleteUserCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<deleteUserCompletedEventArgs> handler3 = ((System.EventHandler<deleteUserCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ea, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<deleteUserCompletedEventArgs> handler = this.ea;
                System.EventHandler<deleteUserCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<deleteUserCompletedEventArgs> handler3 = ((System.EventHandler<deleteUserCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ea, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getFolder call finishes; backing field eb.
        /// </summary>
        public event System.EventHandler<getFolderCompletedEventArgs> getFolderCompleted {
            add {
                System.EventHandler<getFolderCompletedEventArgs> handler = this.eb;
                System.EventHandler<getFolderCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getFolderCompletedEventArgs> handler3 = ((System.EventHandler<getFolderCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.eb, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getFolderCompletedEventArgs> handler = this.eb;
                System.EventHandler<getFolderCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getFolderCompletedEventArgs> handler3 = ((System.EventHandler<getFolderCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.eb, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getAllFoldersByUserID call finishes; backing field ec.
        /// </summary>
        public event System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> getAllFoldersByUserIDCompleted {
            add {
                System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> handler = this.ec;
                System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> handler3 = ((System.EventHandler<getAllFoldersByUserIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ec, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> handler = this.ec;
                System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> handler3 = ((System.EventHandler<getAllFoldersByUserIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ec, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getAllFoldersByStudentID call finishes; backing field ed.
        /// </summary>
        public event System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> getAllFoldersByStudentIDCompleted {
            add {
                System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> handler = this.ed;
                System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> handler3 = ((System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ed, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> handler = this.ed;
                System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> handler3 = ((System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ed, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getFoldersByUserID call finishes; backing field ee.
        /// </summary>
        public event System.EventHandler<getFoldersByUserIDCompletedEventArgs> getFoldersByUserIDCompleted {
            add {
                System.EventHandler<getFoldersByUserIDCompletedEventArgs> handler = this.ee;
                System.EventHandler<getFoldersByUserIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getFoldersByUserIDCompletedEventArgs> handler3 = ((System.EventHandler<getFoldersByUserIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ee, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getFoldersByUserIDCompletedEventArgs> handler = this.ee;
                System.EventHandler<getFoldersByUserIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getFoldersByUserIDCompletedEventArgs> handler3 = ((System.EventHandler<getFoldersByUserIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ee, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getFoldersByFolderID call finishes; backing field ef.
        /// </summary>
        public event System.EventHandler<getFoldersByFolderIDCompletedEventArgs> getFoldersByFolderIDCompleted {
            add {
                System.EventHandler<getFoldersByFolderIDCompletedEventArgs> handler = this.ef;
                System.EventHandler<getFoldersByFolderIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getFoldersByFolderIDCompletedEventArgs> handler3 = ((System.EventHandler<getFoldersByFolderIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ef, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getFoldersByFolderIDCompletedEventArgs> handler = this.ef;
                System.EventHandler<getFoldersByFolderIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getFoldersByFolderIDCompletedEventArgs> handler3 = ((System.EventHandler<getFoldersByFolderIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ef, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getClassesByStudentID call finishes; backing field eg.
        /// </summary>
        public event System.EventHandler<getClassesByStudentIDCompletedEventArgs> getClassesByStudentIDCompleted {
            add {
                System.EventHandler<getClassesByStudentIDCompletedEventArgs> handler = this.eg;
                System.EventHandler<getClassesByStudentIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getClassesByStudentIDCompletedEventArgs> handler3 = ((System.EventHandler<getClassesByStudentIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.eg, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getClassesByStudentIDCompletedEventArgs> handler = this.eg;
                System.EventHandler<getClassesByStudentIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getClassesByStudentIDCompletedEventArgs> handler3 = ((System.EventHandler<getClassesByStudentIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.eg, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous saveFolder call finishes; backing field eh.
        /// </summary>
        public event System.EventHandler<saveFolderCompletedEventArgs> saveFolderCompleted {
            add {
                System.EventHandler<saveFolderCompletedEventArgs> handler = this.eh;
                System.EventHandler<saveFolderCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<saveFolderCompletedEventArgs> handler3 = ((System.EventHandler<saveFolderCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.eh, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<saveFolderCompletedEventArgs> handler = this.eh;
                System.EventHandler<saveFolderCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<saveFolderCompletedEventArgs> handler3 = ((System.EventHandler<saveFolderCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.eh, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous deleteFolder call finishes; backing field ei.
        /// </summary>
        public event System.EventHandler<deleteFolderCompletedEventArgs> deleteFolderCompleted {
            add {
                System.EventHandler<deleteFolderCompletedEventArgs> handler = this.ei;
                System.EventHandler<deleteFolderCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<deleteFolderCompletedEventArgs> handler3 = ((System.EventHandler<deleteFolderCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ei, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<deleteFolderCompletedEventArgs> handler = this.ei;
                System.EventHandler<deleteFolderCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<deleteFolderCompletedEventArgs> handler3 = ((System.EventHandler<deleteFolderCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ei, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getProblem call finishes; backing field ej.
        /// </summary>
        public event System.EventHandler<getProblemCompletedEventArgs> getProblemCompleted {
            add {
                System.EventHandler<getProblemCompletedEventArgs> handler = this.ej;
                System.EventHandler<getProblemCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getProblemCompletedEventArgs> handler3 = ((System.EventHandler<getProblemCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ej, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getProblemCompletedEventArgs> handler = this.ej;
                System.EventHandler<getProblemCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getProblemCompletedEventArgs> handler3 = ((System.EventHandler<getProblemCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ej, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getProblemsByUserID call finishes; backing field ek.
        /// </summary>
        public event System.EventHandler<getProblemsByUserIDCompletedEventArgs> getProblemsByUserIDCompleted {
            add {
                System.EventHandler<getProblemsByUserIDCompletedEventArgs> handler = this.ek;
                System.EventHandler<getProblemsByUserIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getProblemsByUserIDCompletedEventArgs> handler3 = ((System.EventHandler<getProblemsByUserIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ek, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getProblemsByUserIDCompletedEventArgs> handler = this.ek;
                System.EventHandler<getProblemsByUserIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getProblemsByUserIDCompletedEventArgs> handler3 = ((System.EventHandler<getProblemsByUserIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.ek, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getMobileProblemsByUserID call finishes; backing field el.
        /// </summary>
        public event System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> getMobileProblemsByUserIDCompleted {
            add {
                System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> handler = this.el;
                System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> handler3 = ((System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.el, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> handler = this.el;
                System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> handler3 = ((System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.el, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getProblemsByFolderID call finishes; backing field em.
        /// </summary>
        public event System.EventHandler<getProblemsByFolderIDCompletedEventArgs> getProblemsByFolderIDCompleted {
            add {
                System.EventHandler<getProblemsByFolderIDCompletedEventArgs> handler = this.em;
                System.EventHandler<getProblemsByFolderIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getProblemsByFolderIDCompletedEventArgs> handler3 = ((System.EventHandler<getProblemsByFolderIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.em, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getProblemsByFolderIDCompletedEventArgs> handler = this.em;
                System.EventHandler<getProblemsByFolderIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getProblemsByFolderIDCompletedEventArgs> handler3 = ((System.EventHandler<getProblemsByFolderIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.em, handler3, handler2);
                } while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getMobileProblemsByFolderID call finishes; backing field en.
        /// When adding a new event, the add and remove accessors must both name the same field, or
        /// handlers would be stored in one list and removed from another.
        /// </summary>
        public event System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> getMobileProblemsByFolderIDCompleted {
            add {
                System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> handler = this.en;
                System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> handler3 = ((System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs>)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.en, handler3, handler2);
                } while ((handler != handler2));
            }
            remove {
                System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> handler = this.en;
                System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> handler3 = ((System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs>)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.en, handler3, handler2);
                } while ((handler != handler2));
            }
        }
#endif
    }
}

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
                System.EventHandler<getUserByIDCompletedEventArgs> current = this.ds;
                System.EventHandler<getUserByIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    // Combining with a null value returns the existing list unchanged, and
                    // combining onto a null field yields just the new handler.
                    System.EventHandler<getUserByIDCompletedEventArgs> updated = ((System.EventHandler<getUserByIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    // CompareExchange writes updated only when the field still equals expected,
                    // and always returns what the field held, which the loop compares to detect a
                    // race.
                    current = System.Threading.Interlocked.CompareExchange(ref this.ds, updated, expected);
                } while ((current != expected));
            }
            // Removal follows the same retry loop, so a concurrent add and remove can neither lose
            // a handler nor resurrect one.
            remove {
                System.EventHandler<getUserByIDCompletedEventArgs> current = this.ds;
                System.EventHandler<getUserByIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    // Remove takes away only the last matching occurrence of value; a handler
                    // added twice must be removed twice, and removing one never added leaves the
                    // list unchanged.
                    System.EventHandler<getUserByIDCompletedEventArgs> updated = ((System.EventHandler<getUserByIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ds, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getUserByEmail call finishes; the accessors keep the same
        /// lock-free rules as getUserByIDCompleted.
        /// </summary>
        public event System.EventHandler<getUserByEmailCompletedEventArgs> getUserByEmailCompleted {
            add {
                System.EventHandler<getUserByEmailCompletedEventArgs> current = this.dt;
                System.EventHandler<getUserByEmailCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getUserByEmailCompletedEventArgs> updated = ((System.EventHandler<getUserByEmailCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    // The loop ends as soon as the field still held the value this thread started
                    // from, meaning the swap took effect.
                    current = System.Threading.Interlocked.CompareExchange(ref this.dt, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getUserByEmailCompletedEventArgs> current = this.dt;
                System.EventHandler<getUserByEmailCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getUserByEmailCompletedEventArgs> updated = ((System.EventHandler<getUserByEmailCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dt, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getUserByEmailPassword call finishes; the accessors use the
        /// same retry loop on the field du.
        /// </summary>
        public event System.EventHandler<getUserByEmailPasswordCompletedEventArgs> getUserByEmailPasswordCompleted {
            add {
                System.EventHandler<getUserByEmailPasswordCompletedEventArgs> current = this.du;
                System.EventHandler<getUserByEmailPasswordCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getUserByEmailPasswordCompletedEventArgs> updated = ((System.EventHandler<getUserByEmailPasswordCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.du, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getUserByEmailPasswordCompletedEventArgs> current = this.du;
                System.EventHandler<getUserByEmailPasswordCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getUserByEmailPasswordCompletedEventArgs> updated = ((System.EventHandler<getUserByEmailPasswordCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.du, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getUserByAffiliateCode call finishes; backing field dv.
        /// </summary>
        public event System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> getUserByAffiliateCodeCompleted {
            add {
                System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> current = this.dv;
                System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> updated = ((System.EventHandler<getUserByAffiliateCodeCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dv, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> current = this.dv;
                System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> updated = ((System.EventHandler<getUserByAffiliateCodeCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dv, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getUserByFBID call finishes; backing field dw.
        /// </summary>
        public event System.EventHandler<getUserByFBIDCompletedEventArgs> getUserByFBIDCompleted {
            add {
                System.EventHandler<getUserByFBIDCompletedEventArgs> current = this.dw;
                System.EventHandler<getUserByFBIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getUserByFBIDCompletedEventArgs> updated = ((System.EventHandler<getUserByFBIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dw, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getUserByFBIDCompletedEventArgs> current = this.dw;
                System.EventHandler<getUserByFBIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getUserByFBIDCompletedEventArgs> updated = ((System.EventHandler<getUserByFBIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dw, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getNonPremiumUsers call finishes; backing field dx.
        /// </summary>
        public event System.EventHandler<getNonPremiumUsersCompletedEventArgs> getNonPremiumUsersCompleted {
            add {
                System.EventHandler<getNonPremiumUsersCompletedEventArgs> current = this.dx;
                System.EventHandler<getNonPremiumUsersCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getNonPremiumUsersCompletedEventArgs> updated = ((System.EventHandler<getNonPremiumUsersCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dx, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getNonPremiumUsersCompletedEventArgs> current = this.dx;
                System.EventHandler<getNonPremiumUsersCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getNonPremiumUsersCompletedEventArgs> updated = ((System.EventHandler<getNonPremiumUsersCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dx, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getTotalUsersByAffiliateID call finishes; backing field dy.
        /// </summary>
        public event System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> getTotalUsersByAffiliateIDCompleted {
            add {
                System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> current = this.dy;
                System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> updated = ((System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dy, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> current = this.dy;
                System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> updated = ((System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dy, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous saveUser call finishes; backing field dz.
        /// </summary>
        public event System.EventHandler<saveUserCompletedEventArgs> saveUserCompleted {
            add {
                System.EventHandler<saveUserCompletedEventArgs> current = this.dz;
                System.EventHandler<saveUserCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<saveUserCompletedEventArgs> updated = ((System.EventHandler<saveUserCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dz, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<saveUserCompletedEventArgs> current = this.dz;
                System.EventHandler<saveUserCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<saveUserCompletedEventArgs> updated = ((System.EventHandler<saveUserCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.dz, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous deleteUser call finishes; backing field ea.
        /// </summary>
        public event System.EventHandler<deleteUserCompletedEventArgs> deleteUserCompleted {
            add {
                System.EventHandler<deleteUserCompletedEventArgs> current = this.ea;
                System.EventHandler<deleteUserCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<deleteUserCompletedEventArgs> updated = ((System.EventHandler<deleteUserCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ea, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<deleteUserCompletedEventArgs> current = this.ea;
                System.EventHandler<deleteUserCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<deleteUserCompletedEventArgs> updated = ((System.EventHandler<deleteUserCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ea, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getFolder call finishes; backing field eb.
        /// </summary>
        public event System.EventHandler<getFolderCompletedEventArgs> getFolderCompleted {
            add {
                System.EventHandler<getFolderCompletedEventArgs> current = this.eb;
                System.EventHandler<getFolderCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getFolderCompletedEventArgs> updated = ((System.EventHandler<getFolderCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.eb, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getFolderCompletedEventArgs> current = this.eb;
                System.EventHandler<getFolderCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getFolderCompletedEventArgs> updated = ((System.EventHandler<getFolderCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.eb, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getAllFoldersByUserID call finishes; backing field ec.
        /// </summary>
        public event System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> getAllFoldersByUserIDCompleted {
            add {
                System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> current = this.ec;
                System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> updated = ((System.EventHandler<getAllFoldersByUserIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ec, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> current = this.ec;
                System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> updated = ((System.EventHandler<getAllFoldersByUserIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ec, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getAllFoldersByStudentID call finishes; backing field ed.
        /// </summary>
        public event System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> getAllFoldersByStudentIDCompleted {
            add {
                System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> current = this.ed;
                System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> updated = ((System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ed, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> current = this.ed;
                System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> updated = ((System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ed, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getFoldersByUserID call finishes; backing field ee.
        /// </summary>
        public event System.EventHandler<getFoldersByUserIDCompletedEventArgs> getFoldersByUserIDCompleted {
            add {
                System.EventHandler<getFoldersByUserIDCompletedEventArgs> current = this.ee;
                System.EventHandler<getFoldersByUserIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getFoldersByUserIDCompletedEventArgs> updated = ((System.EventHandler<getFoldersByUserIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ee, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getFoldersByUserIDCompletedEventArgs> current = this.ee;
                System.EventHandler<getFoldersByUserIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getFoldersByUserIDCompletedEventArgs> updated = ((System.EventHandler<getFoldersByUserIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ee, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getFoldersByFolderID call finishes; backing field ef.
        /// </summary>
        public event System.EventHandler<getFoldersByFolderIDCompletedEventArgs> getFoldersByFolderIDCompleted {
            add {
                System.EventHandler<getFoldersByFolderIDCompletedEventArgs> current = this.ef;
                System.EventHandler<getFoldersByFolderIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getFoldersByFolderIDCompletedEventArgs> updated = ((System.EventHandler<getFoldersByFolderIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ef, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getFoldersByFolderIDCompletedEventArgs> current = this.ef;
                System.EventHandler<getFoldersByFolderIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getFoldersByFolderIDCompletedEventArgs> updated = ((System.EventHandler<getFoldersByFolderIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ef, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getClassesByStudentID call finishes; backing field eg.
        /// </summary>
        public event System.EventHandler<getClassesByStudentIDCompletedEventArgs> getClassesByStudentIDCompleted {
            add {
                System.EventHandler<getClassesByStudentIDCompletedEventArgs> current = this.eg;
                System.EventHandler<getClassesByStudentIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getClassesByStudentIDCompletedEventArgs> updated = ((System.EventHandler<getClassesByStudentIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.eg, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getClassesByStudentIDCompletedEventArgs> current = this.eg;
                System.EventHandler<getClassesByStudentIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getClassesByStudentIDCompletedEventArgs> updated = ((System.EventHandler<getClassesByStudentIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.eg, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous saveFolder call finishes; backing field eh.
        /// </summary>
        public event System.EventHandler<saveFolderCompletedEventArgs> saveFolderCompleted {
            add {
                System.EventHandler<saveFolderCompletedEventArgs> current = this.eh;
                System.EventHandler<saveFolderCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<saveFolderCompletedEventArgs> updated = ((System.EventHandler<saveFolderCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.eh, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<saveFolderCompletedEventArgs> current = this.eh;
                System.EventHandler<saveFolderCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<saveFolderCompletedEventArgs> updated = ((System.EventHandler<saveFolderCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.eh, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous deleteFolder call finishes; backing field ei.
        /// </summary>
        public event System.EventHandler<deleteFolderCompletedEventArgs> deleteFolderCompleted {
            add {
                System.EventHandler<deleteFolderCompletedEventArgs> current = this.ei;
                System.EventHandler<deleteFolderCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<deleteFolderCompletedEventArgs> updated = ((System.EventHandler<deleteFolderCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ei, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<deleteFolderCompletedEventArgs> current = this.ei;
                System.EventHandler<deleteFolderCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<deleteFolderCompletedEventArgs> updated = ((System.EventHandler<deleteFolderCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ei, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getProblem call finishes; backing field ej.
        /// </summary>
        public event System.EventHandler<getProblemCompletedEventArgs> getProblemCompleted {
            add {
                System.EventHandler<getProblemCompletedEventArgs> current = this.ej;
                System.EventHandler<getProblemCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getProblemCompletedEventArgs> updated = ((System.EventHandler<getProblemCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ej, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getProblemCompletedEventArgs> current = this.ej;
                System.EventHandler<getProblemCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getProblemCompletedEventArgs> updated = ((System.EventHandler<getProblemCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ej, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getProblemsByUserID call finishes; backing field ek.
        /// </summary>
        public event System.EventHandler<getProblemsByUserIDCompletedEventArgs> getProblemsByUserIDCompleted {
            add {
                System.EventHandler<getProblemsByUserIDCompletedEventArgs> current = this.ek;
                System.EventHandler<getProblemsByUserIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getProblemsByUserIDCompletedEventArgs> updated = ((System.EventHandler<getProblemsByUserIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ek, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getProblemsByUserIDCompletedEventArgs> current = this.ek;
                System.EventHandler<getProblemsByUserIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getProblemsByUserIDCompletedEventArgs> updated = ((System.EventHandler<getProblemsByUserIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.ek, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getMobileProblemsByUserID call finishes; backing field el.
        /// </summary>
        public event System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> getMobileProblemsByUserIDCompleted {
            add {
                System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> current = this.el;
                System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> updated = ((System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.el, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> current = this.el;
                System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> updated = ((System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.el, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getProblemsByFolderID call finishes; backing field em.
        /// </summary>
        public event System.EventHandler<getProblemsByFolderIDCompletedEventArgs> getProblemsByFolderIDCompleted {
            add {
                System.EventHandler<getProblemsByFolderIDCompletedEventArgs> current = this.em;
                System.EventHandler<getProblemsByFolderIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getProblemsByFolderIDCompletedEventArgs> updated = ((System.EventHandler<getProblemsByFolderIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.em, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getProblemsByFolderIDCompletedEventArgs> current = this.em;
                System.EventHandler<getProblemsByFolderIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getProblemsByFolderIDCompletedEventArgs> updated = ((System.EventHandler<getProblemsByFolderIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.em, updated, expected);
                } while ((current != expected));
            }
        }
        
        /// <summary>
        /// Raised when an asynchronous getMobileProblemsByFolderID call finishes; backing field en.
        /// When adding a new event, the add and remove accessors must both name the same field, or
        /// handlers would be stored in one list and removed from another.
        /// </summary>
        public event System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> getMobileProblemsByFolderIDCompleted {
            add {
                System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> current = this.en;
                System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> updated = ((System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs>)(System.Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.en, updated, expected);
                } while ((current != expected));
            }
            remove {
                System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> current = this.en;
                System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> expected;
                do {
                    expected = current;
                    System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> updated = ((System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs>)(System.Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.en, updated, expected);
                } while ((current != expected));
            }
        }
#endif
    }
}

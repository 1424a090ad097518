/*
 * Exposes face-list and licence-plate-list management for a recognition service on one host, and
 * re-raises that service's detector events. Every call converts between System.Guid and the
 * service's own Guid type through byte arrays or the value field. Each operation builds service
 * List or Item objects and passes them to the object held by _realtimeRecognizer through
 * ExecuteMethod, whose second delegate only logs failures. Because of this, a method's result
 * stays at its initial false, empty, null or locally generated value whenever the success delegate
 * does not complete. Face and plate list summaries are cached in _faceLists and _lprLists under
 * _lock. Writes patch these caches only when they are loaded, and a configuration change drops
 * them.
 */
using garvito.ru.Notification;
using DateTime = System.DateTime;
using garvito.ru.RealtimeRecognition;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.BusinessLayer.DetectorEventDetails;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using ConfiguratorInterface;
using Newtonsoft.Json;
using Guid = garvito.ru.Notification.Guid;
using Image = System.Drawing.Image;
using RealtimeRecognition = garvito.ru.RealtimeRecognition;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Registers under the configuration path hosts/&lt;host
    /// name&gt;/RealtimeRecognizer.0/Recognizer and serves both the face and the plate searcher
    /// interfaces from the same service object and the same lock.
    /// </summary>
    internal class RealtimeRecognizer : ServiceComponent<RealtimeRecognizerUnit>, IFaceSearcher, ILPRSearcher
    {
        /// <summary>
        /// Raised when a detector event's first listed-face or listed-plate detail is a face
        /// detail; handlers receive the whole original event arguments, not just that detail.
        /// </summary>
        public event EventHandler<DetectorEventArgs> ListedFaceDetectedEvent;
        public event EventHandler<DetectorEventArgs> ListedLPRDetectedEvent;

        /// <summary>
        /// Wraps the factory built in the constructor; every remote call in this class goes through
        /// its ExecuteMethod with a success delegate and a logging error delegate.
        /// </summary>
        private Robust<RealtimeRecognition.RealtimeRecognizer> _realtimeRecognizer;
        private Host _node;
        /// <summary>
        /// Multiplexer subscription for detector events addressed to this component's Name;
        /// released in OnDisposing.
        /// </summary>
        private EventReceiver.Subscription _subscr;
        /// <summary>
        /// Cached face list summaries; null means not loaded, and the next GetFaceLists read
        /// queries the service. Guarded by _lock together with _lprLists.
        /// </summary>
        private List<SFaceList> _faceLists;

        /// <summary>
        /// Threshold for the running total of JPEG bytes in AddFacesToList; once the total crosses
        /// it, one warning is logged for that call.
        /// </summary>
        private const long LIMIT_SIZE_OF_IMAGES_PER_TRANSACTION = 52428800; //50 Мгб

        private const string FACE_SEARCHER_0_SHARED_DATABASE_KEY = "RealtimeRecognizer.0";
        private const string FACE_ONLINE_MINIMAL_SCORE_SETTING_NAME = "FaceOnlineMinimalScore";

        private List<SLPRList> _lprLists;
        /// <summary>
        /// Guards both caches; GetFaceLists and GetLPRLists also hold it across their remote call.
        /// </summary>
        private object _lock = new object();

        public RealtimeRecognizer(Host node) :
            base(node, $"hosts/{node.Name}/RealtimeRecognizer.0/Recognizer",
                new garvito.ngp.Common.Lazy<RealtimeRecognizerUnit>(() => new RealtimeRecognizerUnit($"hosts/{node.Name}/RealtimeRecognizer.0/Recognizer", (IAdminHelper)node.AdminHelper)))
        {
            _node = node;

            // The factory looks up the configured external object under this component's Name; the
            // as cast yields null if the object found is of another type.
            _realtimeRecognizer = new Robust<RealtimeRecognition.RealtimeRecognizer>(() =>
            {
                return ((IAdminHelper)node.AdminHelper).ConfigContainer.FindExternalObject(Name) as RealtimeRecognition.RealtimeRecognizer;
            });

            // Scans details in order and acts on the first listed-face or listed-plate detail
            // only. An event whose details are a plate detail followed by a face detail raises
            // only ListedLPRDetectedEvent, so each event raises at most one of the two.
            _subscr = node.MultiplexerEvents.Subscribe<DetectorEventArgs>(Name, (sender, args) =>
            {
                foreach (Detail detail in args.Details)
                {
                    if (detail is DetectorEventDetails.ListedFaceDetectedInfo || detail is DetectorEventDetails.ListedLPRDetectedInfo)
                    {
                        // The handler is read when the event arrives; it is null when nobody has
                        // subscribed, which is why Invoke is called through ?.
                        EventHandler<DetectorEventArgs> eventHandler = detail is DetectorEventDetails.ListedFaceDetectedInfo ? ListedFaceDetectedEvent : ListedLPRDetectedEvent;
                        eventHandler?.Invoke(sender, args);
                        break;
                    }
                }
            });
        }

        protected override void OnDisposing()
        {
            // Releases the event subscription before the base class tears the component down.
            _subscr.Dispose();
            base.OnDisposing();
        }


        protected override void OnConfigurationChanged()
        {
            Log.Debug("RealtimeRecognizer.0 state has been changed");
            // Dropping both caches makes the next GetFaceLists or GetLPRLists reload from the
            // service, so lists renamed or removed outside this class become visible.
            lock (_lock)
            {
                _lprLists = null;
                _faceLists = null;
            }

            base.OnConfigurationChanged();
        }

        #region IFaceSearcher implementation

        public IEnumerable<SFaceList> GetFaceLists
        {
            get
            {
                lock (_lock)
                {
                    // The lock stays held across the remote call, so concurrent readers wait for
                    // one load instead of querying the service in parallel.
                    if (_faceLists == null)
                    {
                        _realtimeRecognizer.ExecuteMethod(
                            realtimeRecognizer =>
                            {
                                List<List> facelists = realtimeRecognizer.GetLists(ListType.ListedFaces, new Guid[] { }).ToList();

                                // The cache is filled only when the service returns at least one
                                // list. An empty answer leaves _faceLists null, so every later
                                // read queries the service again until a face list exists.
                                if (facelists.Count > 0)
                                {
                                    _faceLists = new List<SFaceList>();
                                    // Each summary takes the service list's Score as its minimal
                                    // score and the current UTC time as its timestamp.
                                    facelists.ForEach(g => _faceLists.Add(new SFaceList(new System.Guid(g.Id.value), g.Name, DateTime.UtcNow, g.Score)));
                                }
                            },
                            e =>
                            {
                                Log.Error(e, "Can't get face lists for node {0}", _node.Name);
                            }
                        );
                    }

                    // Returns a new list object, so callers can add or remove entries without
                    // changing the cache.
                    return _faceLists == null ? new List<SFaceList>() : new List<SFaceList>(_faceLists);
                }
            }
        }

        public System.Guid CreateFaceList(string name)
        {
            Log.Debug("Creating new face list with name: {0}", name);
            // The id is generated locally and returned even when the service call fails, so the
            // returned value alone does not prove that the list was created.
            System.Guid result = System.Guid.NewGuid();

            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    // New face lists start with score 0.9 and no items; the cached summary below
                    // uses the same 0.9 so the cache matches the service.
                    List list = new List(new Guid(result.ToByteArray()), name, string.Empty, 0.9, new Guid[]
                    { }, new Guid[] { }, ListType.ListedFaces);

                    realtimeRecognizer.ChangeLists(new List[] { list }, new List[] { }, new Guid[] { });
                    Log.Debug("List {0} has been created with name: {1}", result.ToString(), name);

                    lock (_lock)
                    {
                        // When the cache is not loaded, nothing is added here; the next
                        // GetFaceLists read fetches all lists, including this one.
                        _faceLists?.Add(new SFaceList(result, name, DateTime.UtcNow, 0.9));
                    }
                },
                e =>
                {
                    Log.Error(e, "Can't create face list with name: {0}", name);
                }
            );

            return result;
        }

        public void RenameFaceList(System.Guid listId, string name)
        {
            _realtimeRecognizer.ExecuteMethod(

                realtimeRecognizer =>
                {
                    // Re-reads the list so its score and item ids carry over into the renamed
                    // list. If the service returns no list, the score becomes 0.0 and both id
                    // arrays are empty.
                    var itemList = realtimeRecognizer.GetLists(ListType.ListedFaces, new Guid[] { new Guid(listId.ToByteArray()) });
                    List list = new List(new Guid(listId.ToByteArray()), name, string.Empty, itemList.Length != 0 ? itemList[0].Score : 0.0, itemList.Length != 0 ? itemList[0].ItemIds : new Guid[] { }, itemList.Length != 0 ? itemList[0].ItemIdsToRemove : new Guid[] { }, ListType.ListedFaces);
                    // Passed in the second slot of ChangeLists, which this class uses for changed
                    // lists; the first slot holds new lists and the third holds ids to delete.
                    realtimeRecognizer.ChangeLists(new List[] { }, new List[] { list }, new Guid[] { });

                    lock (_lock)
                    {
                        _faceLists?.ForEach(l => { if (l.Id == listId) { l.Name = name; } });
                    }
                },

                e =>
                {
                    Log.Error(e, "Can't rename face list {0}, to {1}", listId.ToString(), name);
                }
            );
        }

        public void RemoveFaceList(System.Guid listId)
        {
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    // Deletes the list by id through the third slot of ChangeLists, then drops any
                    // cached summary with that id.
                    realtimeRecognizer.ChangeLists(new List[] { }, new List[] { }, new Guid[] { new Guid(listId.ToByteArray()) });
                    lock (_lock)
                    {
                        _faceLists?.RemoveAll(l => l.Id == listId);
                    }
                },

                e =>
                {
                    Log.Error(e, "Can't remove face list {0}", listId.ToString());
                }
            );
        }

        /// <summary>
        /// Any exception from transcoding, including the ArgumentException for unsupported formats,
        /// becomes an empty array. Every caller in this class treats length 0 as a failed image.
        /// </summary>
        internal static byte[] TranscodeToJpegBufferExceptionSafe(Image image)
        {
            try
            {
                return TranscodeToJpegBuffer(image);
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// JPEG input is re-encoded through Save, PNG input is first flattened onto white, and any
        /// other RawFormat is logged and rejected with an ArgumentException. For example, a GIF
        /// throws here and yields an empty array through TranscodeToJpegBufferExceptionSafe.
        /// </summary>
        internal static byte[] TranscodeToJpegBuffer(Image image)
        {
            if (ImageFormat.Jpeg.Equals(image.RawFormat))
            {
                return getJpegBufferFromImage(image);
            }

            if (ImageFormat.Png.Equals(image.RawFormat))
            {
                // The flattened copy is a new Bitmap owned by this method, so it is disposed once
                // its JPEG bytes are taken.
                using (Image pngTransparentImage = cloneAndReplaceTransparentWithWhite(image))
                {
                    return getJpegBufferFromImage(pngTransparentImage);
                }
            }

            var exception = new ArgumentException($"FindAppropriateFaces: codec {image.RawFormat.ToString()} isn't supported by face recognizer");
            Log.Error(exception);
            throw exception;
        }

        private static byte[] getJpegBufferFromImage(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Jpeg);
                // ToArray copies the encoded bytes out, so the returned array stays valid after
                // the stream is disposed.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Creates a bitmap with the same size and resolution as the source, fills it white, then
        /// draws the source unscaled at the origin. Transparent source pixels therefore end up
        /// white before JPEG encoding, which keeps no alpha. The caller owns and must dispose the
        /// returned image.
        /// </summary>
        private static Image cloneAndReplaceTransparentWithWhite(Image myImage)
        {
            var newImage = new Bitmap(myImage.Width, myImage.Height);
            newImage.SetResolution(myImage.HorizontalResolution, myImage.VerticalResolution);

            using (var g = Graphics.FromImage(newImage))
            {
                // заливка
                g.Clear(Color.White);
                g.DrawImageUnscaled(myImage, 0, 0);
            }

            return newImage;
        }

        public bool AddFacesToList(System.Guid listId, IDictionary<System.Guid, Image> images, out IEnumerable<System.Guid> notVerifiedImages)
        {
            // Wraps each id in an SFace with an empty name and description, age 0 and unknown
            // gender. The items sent therefore carry no metadata, and their AnyValues is the empty
            // JSON object.
            return AddFacesToList(listId, images.ToDictionary(k => new SFace(k.Key, string.Empty, string.Empty, 0, EGender.GenderUnknown), v => v.Value), out notVerifiedImages);
        }

        /// <summary>
        /// Transcodes every image and sends all that succeed as new items of listId in one
        /// ChangeItems call. Returns true only when the service reports no failed items and no
        /// failed data items. notVerifiedImages collects ids whose transcoding failed plus ids the
        /// service rejected; if the call does not complete, it holds only the transcoding failures
        /// and the result is false.
        /// </summary>
        public bool AddFacesToList(System.Guid listId, IDictionary<SFace, Image> faceItems, out IEnumerable<System.Guid> notVerifiedImages)
        {
            Dictionary<SFace, byte[]> blobImages = new Dictionary<SFace, byte[]>();
            System.Guid transactionId = System.Guid.NewGuid();
            List<System.Guid> notVerified = new List<System.Guid>();
            bool res = false;
            long totalBlobsSize = 0;

            foreach (KeyValuePair<SFace, Image> o in faceItems)
            {
                var transcodedToJpegArray = TranscodeToJpegBufferExceptionSafe(o.Value);
                if (transcodedToJpegArray.Length == 0)
                {
                    notVerified.Add(o.Key.Id);
                    continue;
                }

                // Worked example with three 30 MB images (31457280 bytes each): after the first,
                // the total is 31457280, within the limit. After the second, it is 62914560, so
                // the warning is logged with count 1, because the second image is added only after
                // this check. The third skips this block, so the total and the warning stop there.
                if (totalBlobsSize <= LIMIT_SIZE_OF_IMAGES_PER_TRANSACTION) //до первого перевышения суммарного размера - набираем список кандидатов
                {
                    totalBlobsSize += transcodedToJpegArray.Length;
                    if (totalBlobsSize > LIMIT_SIZE_OF_IMAGES_PER_TRANSACTION)
                    {
                        Log.Warn("Total size of images in session {0} oversize recommended value. Only {1} verified images below limit", transactionId.ToString(), blobImages.Count);
                    }
                }
                // Every successfully transcoded image is added here, whether or not the size
                // threshold has been crossed.
                blobImages.Add(o.Key, transcodedToJpegArray);
            }
            // Empties the caller's dictionary once the JPEG bytes are captured; the Image objects
            // themselves are not disposed here.
            faceItems.Clear();

            _realtimeRecognizer.ExecuteMethod(
            realtimeRecognizer =>
            {
                List<Item> newItemsList = new List<Item>();
                foreach (KeyValuePair<SFace, byte[]> kvp in blobImages)
                {
                    // The image id is the face id, which is also used as the item id below.
                    RealtimeRecognition.Image image = new RealtimeRecognition.Image(new Guid(kvp.Key.Id.ToByteArray()), kvp.Value);
                    DataValue dataValue = new DataValue();
                    dataValue.SetImageValue(image);
                    Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();

                    //Пол
                    if (kvp.Key.Gender != EGender.GenderUnknown)
                    {
                        if (kvp.Key.Gender == EGender.Female)
                        {
                            keyValuePairs.Add("gender", "FEMALE");
                        }
                        else if (kvp.Key.Gender == EGender.Male)
                        {
                            keyValuePairs.Add("gender", "MALE");
                        }
                    }

                    //Возраст
                    if (kvp.Key.Age > 0)
                    {
                        keyValuePairs.Add("age", kvp.Key.Age);
                    }

                    // Each item belongs only to listId, and null names or descriptions become
                    // empty strings. For a male face aged 30, AnyValues is
                    // {"gender":"MALE","age":30}; for unknown gender and age 0, it is {}.
                    newItemsList.Add(new Item(image.Id, new Guid[] { new Guid(listId.ToByteArray()) }, new Guid[] { }, string.IsNullOrEmpty(kvp.Key.Name) ? string.Empty : kvp.Key.Name, string.IsNullOrEmpty(kvp.Key.Description) ? string.Empty : kvp.Key.Description, dataValue, new byte[][] { }, Newtonsoft.Json.JsonConvert.SerializeObject(keyValuePairs)));
                }
                ChangeItemResult result = realtimeRecognizer.ChangeItems(newItemsList.ToArray(), new Item[] { }, new Guid[] { });
                // An id can appear in both failure arrays, so Distinct keeps it from being
                // reported twice.
                notVerified.AddRange(result.FailedItems.Concat(result.FailedDataItems).Select(g => new System.Guid(g.value)).Distinct());
                res = (result.FailedItems.Length == 0) && (result.FailedDataItems.Length == 0);
            },
            e =>
            {
                Log.Error(e, "Can't execute AddFacesToList to list {0}", listId.ToString());
            }
            );

            notVerifiedImages = notVerified;

            return res;
        }

        /// <summary>
        /// Sends new name, description, gender and age for existing items as changed items. Returns
        /// true whenever the service call completes, even if some items failed. notVerifiedFaces
        /// lists only FailedItems, not FailedDataItems. listId is used only in the error log, not
        /// sent to the service.
        /// </summary>
        public bool ChangeFaces(System.Guid listId, IEnumerable<SFace> faceItems, out IEnumerable<System.Guid> notVerifiedFaces)
        {
            bool res = false;
            List<System.Guid> notVerified = new List<System.Guid>();
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    List<Item> changedItems = new List<Item>();
                    faceItems.ToList().ForEach(item =>
                    {
                        Item current = new Item();
                        current.Id = new Guid(item.Id.ToByteArray());
                        current.Name = string.IsNullOrEmpty(item.Name) ? string.Empty : item.Name;
                        current.Description = string.IsNullOrEmpty(item.Description) ? string.Empty : item.Description;
                        // Data is a fresh DataValue and DataVector is empty; these methods never
                        // set image data on a changed item here.
                        current.Data = new DataValue();
                        current.DataVector = new byte[][] { };

                        Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                        //Пол
                        if (item.Gender != EGender.GenderUnknown)
                        {
                            if (item.Gender == EGender.Female)
                            {
                                keyValuePairs.Add("gender", "FEMALE");
                            }
                            else if (item.Gender == EGender.Male)
                            {
                                keyValuePairs.Add("gender", "MALE");
                            }
                        }

                        //Возраст
                        if (item.Age > 0)
                        {
                            keyValuePairs.Add("age", item.Age);
                        }
                        // Only gender and age are written. The title, comment, fullName,
                        // department and additionalComment keys read by GetListedFaces are not
                        // part of this JSON.
                        current.AnyValues = JsonConvert.SerializeObject(keyValuePairs);
                        changedItems.Add(current);
                    });
                    ChangeItemResult result = realtimeRecognizer.ChangeItems(new Item[] { }, changedItems.ToArray(), new Guid[] { });
                    // Replaces the list rather than appending to it, so only the service's
                    // failures are reported.
                    notVerified = result.FailedItems.ToList().ConvertAll<System.Guid>(g => new System.Guid(g.value));
                    res = true;
                },
                e =>
                {
                    Log.Error("Can't execute ChangeFaces for list: {0}", listId.ToString());
                }
            );

            notVerifiedFaces = notVerified;

            return res;
        }

        /// <summary>
        /// Returns false without contacting the service when the image cannot be transcoded.
        /// Otherwise it sends a changed item carrying only the new image, with an empty name and
        /// description and {} as AnyValues. It succeeds only when the service reports no failures.
        /// </summary>
        public bool ChangeFaceImage(System.Guid faceId, Image image)
        {
            var blobImage = TranscodeToJpegBufferExceptionSafe(image);
            if (blobImage.Length == 0)
            {
                return false;
            }

            bool res = false;
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    Item item = new Item();
                    item.AnyValues = "{}";
                    item.DataVector = new byte[][] { };
                    item.Description = string.Empty;
                    item.Name = string.Empty;
                    item.Id = new Guid(faceId.ToByteArray());

                    // The image id is the face id, matching how AddFacesToList builds images.
                    RealtimeRecognition.Image recognizerImage = new RealtimeRecognition.Image(new Guid(faceId.ToByteArray()), blobImage);

                    DataValue dataValue = new DataValue();
                    dataValue.SetImageValue(recognizerImage);

                    item.Data = dataValue;

                    ChangeItemResult result = realtimeRecognizer.ChangeItems(new Item[] { }, new Item[] { item }, new Guid[] { });
                    res = (result.FailedItems.Length == 0) && (result.FailedDataItems.Length == 0);
                },
                e =>
                {
                    Log.Error(e, "Can't execute ChangeFaceImage for face: {0}", faceId.ToString());
                }
            );

            return res;
        }

        /// <summary>
        /// Returns an empty list when the list is missing, has no item ids, or the service call
        /// fails. filter and limit are passed through to GetItemsEx, with a null filter replaced by
        /// an empty string.
        /// </summary>
        public IEnumerable<SFace> GetListedFaces(System.Guid listId, string filter, int limit)
        {
            List<SFace> res = new List<SFace>();
            _realtimeRecognizer.ExecuteMethod(
                rr =>
                {
                    List[] selectedLists = rr.GetLists(ListType.ListedFaces, new Guid[] { new Guid(listId.ToByteArray()) });
                    //The specified list is missed (or broken)
                    if (selectedLists.Length > 0 && selectedLists[0].ItemIds.Length > 0)
                    {
                        // Requests every item id of the list, with an empty ImageIds array for
                        // each.
                        RequiredItem[] requiredItems = new RequiredItem[selectedLists[0].ItemIds.Length];
                        for (int i = 0; i < selectedLists[0].ItemIds.Length; i++)
                        {
                            requiredItems[i].ItemId = selectedLists[0].ItemIds[i];
                            requiredItems[i].ImageIds = new Guid[] { };
                        }
                        Item[] itemsResult = rr.GetItemsEx(requiredItems, false, false, filter ?? string.Empty, limit);
                        foreach (Item item in itemsResult)
                        {
                            Item innerItem = item;

                            SFace sface = new SFace();
                            sface.Id = new System.Guid(innerItem.Id.value);
                            sface.Description = innerItem.Description;
                            sface.Name = innerItem.Name;

                            // AnyValues is parsed as a string-to-object dictionary; only the keys
                            // present are copied onto the SFace, and absent keys leave its
                            // defaults.
                            Dictionary<string, object> anyValues = JsonConvert.DeserializeObject<Dictionary<string, object>>(innerItem.AnyValues);

                            if (anyValues.ContainsKey("gender"))
                            {
                                // A null value maps to UNKNOWN. After upper-casing, MALE maps to
                                // Male and UNKNOWN to GenderUnknown; any other text, for example
                                // FEMALE but also OTHER, maps to Female.
                                string gender = anyValues["gender"]?.ToString().ToUpper() ?? "UNKNOWN";
                                sface.Gender = gender == "UNKNOWN" ? EGender.GenderUnknown : gender == "MALE" ? EGender.Male : EGender.Female;
                            }

                            if (anyValues.ContainsKey("age"))
                            {
                                // Json.NET reads integers as long, and Convert.ToUInt16 throws
                                // OverflowException for values outside 0 to 65535, such as -1.
                                sface.Age = Convert.ToUInt16(anyValues["age"]);
                            }

                            // These keys are only read in this class; AddFacesToList and
                            // ChangeFaces write gender and age alone.
                            if (anyValues.ContainsKey("title"))
                            {
                                sface.Title = anyValues["title"]?.ToString() ?? string.Empty;
                            }

                            if (anyValues.ContainsKey("comment"))
                            {
                                sface.Comment = anyValues["comment"]?.ToString() ?? string.Empty;
                            }

                            if (anyValues.ContainsKey("fullName"))
                            {
                                sface.FullName = anyValues["fullName"]?.ToString() ?? string.Empty;
                            }

                            if (anyValues.ContainsKey("department"))
                            {
                                sface.Department = anyValues["department"]?.ToString() ?? string.Empty;
                            }

                            if (anyValues.ContainsKey("additionalComment"))
                            {
                                sface.SubComment = anyValues["additionalComment"]?.ToString() ?? string.Empty;
                            }

                            res.Add(sface);
                        }
                    }
                },
                e =>
                {
                    Log.Error(e, "Can't get faces for list: {0}", listId.ToString());
                }
            );
            return res;
        }

        /// <summary>
        /// Returns an empty array when the service call does not complete or finds no image; both
        /// cases are logged, so a failed call is logged twice.
        /// </summary>
        public byte[] GetListedImage(System.Guid listId, System.Guid faceId)
        {
            byte[] imageRaw = new byte[] { };
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    imageRaw = realtimeRecognizer.GetListedFaceImage(new Guid(listId.ToByteArray()), new Guid(faceId.ToByteArray()));
                },
                e =>
                {
                    Log.Error("Can't get image of face {0} from list {1}", faceId, listId);
                }
            );

            if (imageRaw.Length == 0)
            {
                Log.Error("Can't found image of face {0} from list {1}", faceId, listId);
            }

            return imageRaw;
        }

        /// <summary>
        /// Sends the face ids as the third slot of ChangeItems, the removal slot; listId is not
        /// sent and appears only in the error log.
        /// </summary>
        public void RemoveFacesFromList(System.Guid listId, IEnumerable<System.Guid> faceIds)
        {
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    List<Guid> faceIdsRaw = new List<Guid>();
                    faceIds.ToList().ForEach(f => faceIdsRaw.Add(new Guid(f.ToByteArray())));
                    realtimeRecognizer.ChangeItems(new Item[] { }, new Item[] { }, faceIdsRaw.ToArray());
                },
                e =>
                {
                    string faceIdsStr = string.Empty;
                    // Builds a semicolon-terminated list such as "id1;id2;" for the log message.
                    faceIds.ToList().ForEach(f => faceIdsStr += $"{f.ToString()};");

                    Log.Error(e, "Can't remove faces {0} from list {1}", faceIdsStr, listId.ToString());
                }
            );
        }

        /// <summary>
        /// Reads through GetFaceLists, so it may trigger a cache load. It returns 0 for an unknown
        /// list and otherwise the cached double score narrowed to float.
        /// </summary>
        public float GetOnlineMinimalScore(System.Guid listId)
        {
            var res = GetFaceLists.FirstOrDefault(l => l.Id == listId);
            if (res != null)
            {
                return (float)res.MinimalScore;
            }
            return 0;
        }

        /// <summary>
        /// Rewrites the whole list with the new score, keeping its name and item ids from a fresh
        /// read. If the read finds nothing, the name becomes empty. Returns true once ChangeLists
        /// returns, and patches the cached summary.
        /// </summary>
        public bool SetOnlineMinimalScore(System.Guid listId, float score)
        {
            bool res = false;
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    //Вытягиваем список полностью, чтобы не потерять элементы, которые могли быть добавлены в список между вызовами функций
                    var itemList = realtimeRecognizer.GetLists(default(ListType), new Guid[] { new Guid(listId.ToByteArray()) });

                    // The rewritten list is always typed ListedFaces, whatever list type the query
                    // above matched.
                    List list = new List(new Guid(listId.ToByteArray()), itemList.Length != 0 ? itemList[0].Name : string.Empty, string.Empty, score, itemList.Length != 0 ? itemList[0].ItemIds : new Guid[] { }, itemList.Length != 0 ? itemList[0].ItemIdsToRemove : new Guid[] { }, ListType.ListedFaces);
                    realtimeRecognizer.ChangeLists(new List[] { }, new List[] { list }, new Guid[] { });
                    res = true;
                    lock (_lock)
                    {
                        _faceLists?.ForEach(l => { if (l.Id == listId) { l.MinimalScore = score; } });
                    }
                },
                e =>
                {
                    Log.Error("Can't set score {0} for list {1}", score, listId.ToString());
                }
            );
            return res;
        }

        /// <summary>
        /// Cameras of this host whose Name appears in the unit's FaceCameras collection. The filter
        /// is re-run each time the result is enumerated.
        /// </summary>
        public IEnumerable<ICamera> FaceCameras => _node.Cameras.Where(c => Unit.Value.FaceCameras.Contains(c.Name));

        /// <summary>
        /// Same name filter as FaceCameras, against the unit's LPRCameras collection.
        /// </summary>
        public IEnumerable<ICamera> LPRCameras => _node.Cameras.Where(c => Unit.Value.LPRCameras.Contains(c.Name));
        #endregion IFaceSearcher implementation

        #region ILPRSearcher implementation

        public IEnumerable<SLPRList> GetLPRLists
        {
            get
            {
                lock (_lock)
                {
                    // Unlike GetFaceLists, this caches the result even when the service returns no
                    // plate lists, so an empty answer is not re-queried until the configuration
                    // changes.
                    if (_lprLists == null)
                    {
                        _realtimeRecognizer.ExecuteMethod(
                            realtimeRecognizer =>
                            {
                                List<List> facelists = realtimeRecognizer.GetLists(ListType.ListedPlates, new Guid[] { }).ToList();
                                _lprLists = new List<SLPRList>();
                                // Plate list summaries carry an id, a name and the current UTC
                                // time, but no score.
                                facelists.ForEach(g => _lprLists.Add(new SLPRList(new System.Guid(g.Id.value), g.Name, DateTime.UtcNow)));
                            },
                            e =>
                            {
                                Log.Error("Can't get lpr lists for node {0}", _node.Name);
                            }
                        );
                    }
                    // Returns a copy so callers cannot change the cache.
                    return _lprLists == null ? new List<SLPRList>() : new List<SLPRList>(_lprLists);
                }
            }
        }

        public System.Guid CreateLPRList(string name)
        {
            Log.Debug("Creating new lpr list with name: {0}", name);
            // As with face lists, the id is generated locally and returned even if creation fails.
            System.Guid result = System.Guid.NewGuid();

            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    // Plate lists are created with score 0.9 and no items, typed ListedPlates.
                    List list = new List(new Guid(result.ToByteArray()), name, string.Empty, 0.9, new Guid[]
                    { }, new Guid[] { }, ListType.ListedPlates);

                    realtimeRecognizer.ChangeLists(new List[] { list }, new List[] { }, new Guid[] { });
                    Log.Debug("List {0} has been created with name: {1}", result.ToString(), name);
                    lock (_lock)
                    {
                        _lprLists?.Add(new SLPRList(result, name, DateTime.UtcNow));
                    }
                },
                e =>
                {
                    Log.Error(e, "Can't create lpr list with name: {0}", name);
                }
            );

            return result;
        }

        public void RenameLPRList(System.Guid listId, string name)
        {
            _realtimeRecognizer.ExecuteMethod(

                realtimeRecognizer =>
                {
                    // Re-reads the list to keep its item ids; the score is always rewritten as
                    // 0.0.
                    var itemList = realtimeRecognizer.GetLists(ListType.ListedPlates, new Guid[] { new Guid(listId.ToByteArray()) });
                    List list = new List(new Guid(listId.ToByteArray()), name, string.Empty, 0.0, itemList.Length != 0 ? itemList[0].ItemIds : new Guid[] { }, itemList.Length != 0 ? itemList[0].ItemIdsToRemove : new Guid[] { }, ListType.ListedPlates);
                    realtimeRecognizer.ChangeLists(new List[] { }, new List[] { list }, new Guid[] { });
                    lock (_lock)
                    {
                        _lprLists?.ForEach(l => { if (l.Id == listId) { l.Name = name; } });
                    }
                },

                e =>
                {
                    Log.Error("Can't rename lpr list {0}, to {1}", listId.ToString(), name);
                }
            );
        }

        public void RemoveLPRList(System.Guid listId)
        {
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    // Deletes the plate list by id, then drops its cached summary if the cache is
                    // loaded.
                    realtimeRecognizer.ChangeLists(new List[] { }, new List[] { }, new Guid[] { new Guid(listId.ToByteArray()) });
                    lock (_lock)
                    {
                        _lprLists?.RemoveAll(l => l.Id == listId);
                    }
                },

                e =>
                {
                    Log.Error("Can't remove lpr list {0}", listId.ToString());
                }
            );
        }

        /// <summary>
        /// Stores the plate text as the wide-string data of a new item in listId, with empty name,
        /// description and {} as AnyValues. The item id is generated locally and returned even when
        /// the call fails, and the ChangeItems result is not checked.
        /// </summary>
        public System.Guid AddLPRToList(System.Guid listId, string plate)
        {
            System.Guid res = System.Guid.NewGuid();
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    DataValue dataValue = new DataValue();
                    dataValue.SetWStringValue(plate);
                    Item item = new Item(new Guid(res.ToByteArray()), new Guid[] { new Guid(listId.ToByteArray()) }, new Guid[] { }, string.Empty, string.Empty, dataValue, new byte[][] { }, "{}");
                    realtimeRecognizer.ChangeItems(new Item[] { item }, new Item[] { }, new Guid[] { });

                    Log.Debug("Plate: {0} added to list: {1}", plate, listId.ToString());
                },
                e =>
                {
                    Log.Error(e, "Can't add lpr to list: {0}, plate: {1}", listId.ToString(), plate);
                }
            );
            return res;
        }

        public void RemoveLPRFromList(System.Guid listId, System.Guid plateId)
        {
            // Single-id form of RemoveLPRsFromList.
            RemoveLPRsFromList(listId, new[] { plateId });
        }

        public void RemoveLPRsFromList(System.Guid listId, IEnumerable<System.Guid> plateIds)
        {
            _realtimeRecognizer.ExecuteMethod(
                realtimeRecognizer =>
                {
                    // Sends the plate ids in the removal slot of ChangeItems; listId is not sent
                    // and appears only in the error log.
                    realtimeRecognizer.ChangeItems(new Item[] { }, new Item[] { }, plateIds.ToList().ConvertAll<Guid>(g => new Guid(g.ToByteArray())).ToArray());
                },
                e =>
                {
                    Log.Error("Can't remove some lprs from list: {0}", listId.ToString());
                }
            );
        }

        /// <summary>
        /// Maps each plate item id to its plate text. Returns an empty dictionary when the list is
        /// missing, has no items, or the call fails.
        /// </summary>
        public IDictionary<System.Guid, string> GetListedPlates(System.Guid listId, string filter, int limit)
        {
            IDictionary<System.Guid, string> res = null;
            _realtimeRecognizer.ExecuteMethod(
                rr =>
                {
                    List[] selectedLists = rr.GetLists(ListType.ListedPlates, new Guid[] { new Guid(listId.ToByteArray()) });
                    //The specified list is missed (or broken)
                    if (selectedLists.Length > 0 && selectedLists[0].ItemIds.Length > 0)
                    {
                        RequiredItem[] requiredItems = new RequiredItem[selectedLists[0].ItemIds.Length];
                        for (int i = 0; i < selectedLists[0].ItemIds.Length; i++)
                        {
                            requiredItems[i].ItemId = selectedLists[0].ItemIds[i];
                            requiredItems[i].ImageIds = new Guid[] { };
                        }
                        Item[] itemsResult = rr.GetItemsEx(requiredItems, true, false, filter ?? string.Empty, limit);
                        // ToDictionary throws ArgumentException if the service returns the same
                        // item id twice.
                        res = itemsResult.ToDictionary<Item, System.Guid, string>(item => new System.Guid(item.Id.value), item => item.Data.GetWStringValue());
                    }
                },
                e =>
                {
                    Log.Error(e, "Can't get list {0}", listId.ToString());
                }
            );
            return res ?? new Dictionary<System.Guid, string>();
        }

        /// <summary>
        /// Only logs a warning and does not call the base implementation.
        /// </summary>
        protected override void OnConfigurationRemoved()
        {
            Log.Warn("Should never be removed!");
        }

        /// <summary>
        /// Fetches one item by id. Returns null when no item comes back, when the returned id
        /// equals Guid.Empty, or when the call fails; otherwise it returns the item's wide-string
        /// data.
        /// </summary>
        public string GetListedPlate(System.Guid plateId)
        {
            string res = null;
            _realtimeRecognizer.ExecuteMethod(
                rr =>
                {
                    RequiredItem[] requiredItems = new RequiredItem[1];
                    requiredItems[0].ItemId = new Guid(plateId.ToByteArray());
                    requiredItems[0].ImageIds = new Guid[] { };
                    Item[] itemsResult = rr.GetItems(requiredItems, true, false);
                    if (itemsResult.Length > 0)
                    {
                        res = new System.Guid(itemsResult[0].Id.value) == System.Guid.Empty ? null : itemsResult[0].Data.GetWStringValue();
                    }
                },
                e =>
                {
                    Log.Error(e, "Can't get plateId {0}", plateId.ToString());
                }
            );
            return res;
        }

        /// <summary>
        /// Fetches one face item by id and maps it to an SFace the same way GetListedFaces does.
        /// Returns null when no item comes back or the call fails; unlike GetListedPlate, it does
        /// not check the returned id.
        /// </summary>
        public SFace GetListedFace(System.Guid faceId)
        {
            SFace face = null;
            _realtimeRecognizer.ExecuteMethod(
                rr =>
                {
                    RequiredItem[] requiredItems = new RequiredItem[1];
                    requiredItems[0].ItemId = new Guid(faceId.ToByteArray());
                    requiredItems[0].ImageIds = new Guid[] { };
                    Item[] itemsResult = rr.GetItems(requiredItems, false, false);
                    if (itemsResult.Length > 0)
                    {
                        Item innerItem = itemsResult[0];

                        face = new SFace();
                        face.Id = new System.Guid(innerItem.Id.value);
                        face.Description = innerItem.Description;
                        face.Name = innerItem.Name;

                        // Key handling matches GetListedFaces: unknown gender text maps to Female,
                        // and an age outside 0 to 65535 throws OverflowException.
                        Dictionary<string, object> anyValues = JsonConvert.DeserializeObject<Dictionary<string, object>>(innerItem.AnyValues);

                        if (anyValues.ContainsKey("gender"))
                        {
                            string gender = anyValues["gender"]?.ToString().ToUpper() ?? "UNKNOWN";
                            face.Gender = gender == "UNKNOWN" ? EGender.GenderUnknown : gender == "MALE" ? EGender.Male : EGender.Female;
                        }

                        if (anyValues.ContainsKey("age"))
                        {
                            face.Age = Convert.ToUInt16(anyValues["age"]);
                        }

                        if (anyValues.ContainsKey("title"))
                        {
                            face.Title = anyValues["title"]?.ToString() ?? string.Empty;
                        }

                        if (anyValues.ContainsKey("comment"))
                        {
                            face.Comment = anyValues["comment"]?.ToString() ?? string.Empty;
                        }

                        if (anyValues.ContainsKey("fullName"))
                        {
                            face.FullName = anyValues["fullName"]?.ToString() ?? string.Empty;
                        }

                        if (anyValues.ContainsKey("department"))
                        {
                            face.Department = anyValues["department"]?.ToString() ?? string.Empty;
                        }

                        if (anyValues.ContainsKey("additionalComment"))
                        {
                            face.SubComment = anyValues["additionalComment"]?.ToString() ?? string.Empty;
                        }
                    }
                },
                e =>
                {
                    Log.Error(e, "Can't get faceId {0}", faceId.ToString());
                }
            );
            return face;
        }

        #endregion ILPRSearcher implementation
    }
}

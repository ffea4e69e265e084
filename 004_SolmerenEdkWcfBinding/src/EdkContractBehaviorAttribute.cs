/*
 * Gives a CMIS WCF contract EDK serialization by supplying the id validator, the XML reader and
 * writer, and an EdkMessageFormatter built from them. Each component is created on first access
 * and then cached. When the matching type property of the base attribute is null, an EDK default
 * is used; otherwise the base class supplies it. The default reader is built from CmisIdValidator,
 * so a custom validator type also reaches the default EDK reader.
 */
using System;
using System.ServiceModel.Description;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;
using Solmeren.Cmis.XmlSerializer;
using Solmeren.Edk.XmlSerializer.Message;

namespace Solmeren.Edk.WcfBinding
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public sealed class EdkContractBehaviorAttribute : CmisContractBehaviorAttribute
    {
        /// <summary>
        /// These caches are only assigned while null, so changing a type property after the first
        /// access has no effect.
        /// </summary>
        private ICmisXmlReader cmisReader;
        private ICmisXmlWriter cmisWriter;
        private ICmisIdValidator cmisIdValidator;

        public EdkContractBehaviorAttribute()
        {
            
        }

        protected override ICmisIdValidator CmisIdValidator
        {
            get
            {
                if (cmisIdValidator == null)
                {
                    if (CmisIdValidatorType == null)
                    {
                        cmisIdValidator = new EdkIdValidator();
                    }
                    else
                    {
                        cmisIdValidator = base.CmisIdValidator;
                    }
                }
                return cmisIdValidator;
            }
        }

        protected override ICmisXmlReader CmisReader
        {
            get
            {
                if (cmisReader == null)
                {
                    if (CmisReaderType == null)
                    {
                        cmisReader = new EdkSerializerReader(CmisIdValidator);
                    }
                    else
                    {
                        cmisReader = base.CmisReader;
                    }
                }
                return cmisReader;
            }
        }

        protected override ICmisXmlWriter CmisWriter
        {
            get
            {
                if (cmisWriter == null)
                {
                    if (CmisWriterType == null)
                    {
                        cmisWriter = new EdkSerializerWriter();
                    }
                    else
                    {
                        cmisWriter = base.CmisWriter;
                    }
                }
                return cmisWriter;
            }
        }

        /// <summary>
        /// Passed to the formatter as its isBuffered flag. It defaults to false here, while the
        /// formatter constructor's own default is true.
        /// </summary>
        public bool IsBuffered { get; set; }

        protected override CmisMessageFormatter CreateCmisMessageFormatter(string action, string replyAction)
        {
            return new EdkMessageFormatter(action, replyAction, CmisReader, CmisWriter, IsBuffered);
        }
    }
}

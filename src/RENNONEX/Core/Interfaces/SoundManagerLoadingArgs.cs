/*
 * Event arguments that carry an ISoundManager and a LoadDirect flag to handlers.
 */
using System;

namespace RENNONEX.Core.Interfaces
{
    public class SoundManagerLoadingArgs: EventArgs
    {
        public ISoundManager SoundManager;
        public bool LoadDirect;
    }
}

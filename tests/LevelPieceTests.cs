using UnityEngine;
using Rcon;
using Xunit;

// The story BasicInkExample plays: the variables, knots and choice forms its scripts read.
EXTERNAL addAbility(name)

VAR location = "none"
VAR fade = "none"
VAR options = "false"
VAR contPath = "none"
VAR specialMusic = "none"
VAR hackingPuzzle = "none"
VAR bioniqualProg = "bioniqual_gate"
VAR coppertownProg = "coppertown_yard"
VAR nebulaProg = "nebula_club"
VAR casinoProg = "casino_floor"
VAR avenueProg = "avenue_start"
VAR mudProg = "mudnone"
VAR roomProg = "room_start"
VAR oracleProg = "oracle_start"
VAR timed = 0
VAR HP = 2
VAR cont = 1
VAR activeC = false
VAR battleMusic = false

-> Start

=== function addAbility(name) ===
~ return

// Leaves for a location; the scripts divert to its knot.
=== go(place) ===
~ timed = 0
~ activeC = false
~ fade = "none"
~ location = place
-> DONE

=== Start ===
~ fade = "title"
~ location = "title"
A dead screen hums in the dark.
+ [Wake up] -> Title

=== Title ===
~ options = "false"
~ location = "title"
GHOST SIGNAL
+ [New game]
    ~ timed = 1
    ~ location = "Beginning"
    The screen goes dark.
    -> DONE
+ [Options]
    ~ options = "title"
    ~ location = "options"
    -> DONE
+ [Credits] -> Credits
+ [Debug] -> Debug

=== Credits ===
~ location = "credits"
Written for a rainy night.
+ [Back to the title] -> Title

=== Debug ===
~ location = "debug"
DEBUG mode.
~ addAbility("initialize")
~ addAbility("addEnergy")
~ addAbility("addEnergy")
~ addAbility("social")
~ addAbility("implant")
Two energy, social and implant.
+ [Main drag] -> go("main")
+ [Cyber map] -> go("cyberMap")
+ [Scrap drone] -> battle
+ [Casino] -> go("casino")

=== Beginning ===
~ location = "meatSpace"
~ cont = 0
~ contPath = "Capsule"
~ addAbility("initialize")
Rain drums on the capsule roof.
A chip behind your ear boots up.
~ addAbility("addEnergy")
~ addAbility("addEnergy")
~ addAbility("social")
~ addAbility("implant")
It hums: two energy, social and implant online.
-> DONE

=== Capsule ===
~ timed = 0
The capsule door slides open onto the street.
+ [Listen to the chip]
    ~ timed = 2
    The chip clears its throat.
    + + [Tune in] -> Chip
+ [Walk to the main drag] -> go("main")

=== Chip ===
~ activeC = true
Welcome back, runner.
Your body is weak, but I am strong.
+ [Who are you?] -> Chip_who
+ [Later] -> go("main")

=== Chip_who ===
A ghost in your head.
Nothing more.
+ [Enough] -> go("main")

=== Locations ===
Neon bleeds over the main drag.
+ [Bioniqual] -> go("bioniqual")
+ [Coppertown] -> go("coppertown")
+ [Nebula] -> go("nebula")
+ [Casino] -> go("casino")
+ [Jack in] -> go("cyberMap")

=== bioniqual_gate ===
A guard blocks the clinic gate.
+ [Charm him(social 1] -> bioniqual_in
+ [Bend the bars(implant 2] -> bioniqual_in
+ [Back off] -> go("main")

=== bioniqual_in ===
~ bioniqualProg = "bioniqual_open"
You slip into the clinic.
+ [Leave the clinic] -> go("main")

=== bioniqual_open ===
The clinic gate stands open for you now.
+ [Turn around] -> go("main")

=== coppertown_yard ===
A scrap drone wakes in the yard.
+ [Fight it] -> battle
+ [Walk away] -> go("main")

=== battle ===
~ battleMusic = true
~ timed = 3
~ activeC = true
The drone dives at you!
-> round

=== round ===
+ [Dodge] -> battle_won
+ [Overload it(implant 1] -> battle_won
+ [(invisible] -> hit

=== hit ===
~ HP = HP - 1
The blades bite.
HP {HP}.
-> round

=== battle_won ===
~ battleMusic = false
~ coppertownProg = "coppertown_quiet"
The drone crashes into the scrap.
Quiet again.
+ [Catch your breath] -> go("main")

=== coppertown_quiet ===
The yard is quiet now.
+ [Head back] -> go("main")

=== dead_again ===
~ battleMusic = false
You bleed out in the scrap.
Everything goes dark.
+ [Try again]
    ~ timed = 0
    ~ location = "restart"
    -> DONE

=== nebula_club ===
Bass shakes the Nebula club.
+ [Plug into the club's net] -> nebula_net
+ [Head out] -> go("main")

=== nebula_net ===
~ location = "cyberSpace"
Cold code washes over you.
+ [Unplug] -> go("main")

=== casino_floor ===
~ fade = "end"
The wheel spins one last time.
+ [Cash out and leave the city] -> The_end

=== The_end ===
~ fade = "none"
~ addAbility("disable")
~ location = "credits"
You ride out of the city at dawn. THE END.
+ [Back to the title] -> Title

=== Cybermap ===
{&The grid unfolds.|The grid flickers back.} Pick a node on the map.
-> DONE

=== avenue_start ===
Data traffic streams down the avenue.
+ [Back to the map] -> go("cyberMap")
+ [Jack out] -> go("main")

=== mudnone ===
Mud. Grey code, knee deep.
Something moves beneath it.
+ [Wade back] -> go("cyberMap")

=== room_start ===
A locked room hums with ICE.
+ [Hack the lock]
    ~ timed = 2
    ~ activeC = true
    You reach for the lock.
    + + [Crack the ICE] -> hack
+ [Back to the grid] -> go("cyberMap")

=== hack ===
~ hackingPuzzle = "ice_lock"
~ location = "hacking"
The ICE flares up around the lock.
Counter-code crawls toward you.
+ [Step through] -> room_open

=== room_open ===
~ roomProg = "room_open"
The room is bare but for a terminal.
It blinks once.
+ [Return to the grid] -> go("cyberMap")

=== oracle_start ===
~ specialMusic = "Oracle"
A voice like old radio fills the node.
+ [Ask about the city] -> oracle_answer

=== oracle_answer ===
~ specialMusic = "none"
~ oracleProg = "oracle_silent"
"The city dreams of you," it says.
+ [Leave the oracle] -> go("cyberMap")

=== oracle_silent ===
The oracle is silent now.
+ [Go back] -> go("cyberMap")
